// Stand-in for the phone host's UI thread dispatcher: one thread that runs the actions it is
// given one at a time, in the order they were given.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public Dispatcher()
        {
            new Thread(() =>
            {
                foreach (var action in _queue.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true, Name = "UI" }.Start();
        }

        public void BeginInvoke(Action a)
        {
            _queue.Add(a);
        }
    }
}
