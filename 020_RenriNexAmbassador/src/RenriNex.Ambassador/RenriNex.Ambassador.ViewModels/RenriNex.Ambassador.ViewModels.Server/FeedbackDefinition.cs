namespace RenriNex.Remoting
{
    [JsonSerializable]
    public class FeedbackDefinition : ReferenceDefinition
    {
    }
}
