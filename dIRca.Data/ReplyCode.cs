/*
 * Each member's value is the numeric the server sends, so the enum's number and the reply line's
 * three-digit code agree.
 */
namespace dIRca.Data
{
    /// <summary>
    /// Server numerics with their RFC 2812 values. MessageService treats any numeric not declared
    /// here as unknown.
    /// </summary>
    public enum ReplyCode
    {
        /// <summary>
        /// Zero is the enum's default, so a Message's ReplyCode stays Null until something sets it.
        /// </summary>
        Null = 0,
        Welcome = 1,
        YourHost = 2,
        Created = 3,
        MyInfo = 4,
        Bounce = 5,
        /// <summary>
        /// From here on the values jump between the 2xx, 3xx and 4xx replies, so members aren't
        /// consecutive and each must keep its explicit number.
        /// </summary>
        UserMode = 221,
        LuserClient = 251,
        LuserOp = 252,
        LuserUnknown = 253,
        LuserChannels = 254,
        LuserMe = 255,
        WhoIsUser = 311,
        WhoIsServer = 312,
        WhoIsOperator = 313,
        WhoWasUser = 314,
        EndOfWho = 315,
        WhoIsIdle = 317,
        EndOfWhoIs = 318,
        WhoIsChannels = 319,
        ListStart = 321,
        List = 322,
        ListEnd = 323,
        ChannelModeIs = 324,
        NoTopic = 331,
        Topic = 332,
        WhoReply = 352,
        NameReply = 353,
        EndOfNames = 366,
        BanList = 367,
        EndOfBanList = 368,
        EndOfWhoWas = 369,
        Motd = 372,
        MotdStart = 375,
        EndOfMotd = 376,
        ErrorNoChannelModes = 477
    }
}
