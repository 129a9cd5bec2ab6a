/*
 * Message.ReceiveType holds one of these kinds, as MessageService set it for a parsed line.
 * ConnectionManager tags its own connecting, connected and disconnected notes as InfoReceived.
 */
namespace dIRca.Data
{
    /// <summary>
    /// What kind of line MessageService parsed.
    /// </summary>
    public enum ReceiveType
    {
        /// <summary>
        /// Unknown is zero, so a Message whose kind was never set reads as Unknown.
        /// </summary>
        Unknown,
        LoginComplete,
        UserModeReceived,
        InfoReceived,
        MotdReceived,
        UserListReceived,
        WhoEntryReceived,
        ChannelListReceived,
        BanlistReceived,
        TopicReceived,
        WhoisReceived,
        WhowasReceived,
        ChannelModeReceived,
        ErrorMessageReceived,
        ServerErrorMessageReceived,
        ActionReceived,
        GroupActionReceived,
        CtcpRequestReceived,
        CtcpReplyReceived,
        MessageReceived,
        GroupMessageReceived,
        NoticeReceived,
        GroupNoticeReceived,
        InviteReceived,
        JoinReceived,
        TopicChangeReceived,
        NickChangeReceived,
        KickReceived,
        PartReceived,
        ModeReceived,
        GroupModeReceived,
        QuitReceived
    }
}
