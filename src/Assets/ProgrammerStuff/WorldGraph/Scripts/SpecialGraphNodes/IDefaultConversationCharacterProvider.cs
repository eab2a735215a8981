public interface IDefaultConversationCharacterProvider
{
    WorldSpineCharacterInfo DefaultConversationCharacterInfo { get; }
}
