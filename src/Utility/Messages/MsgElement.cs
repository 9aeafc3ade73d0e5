namespace Lanvonor.Utility.Messages
{
    /// <summary>
    /// One message held by a MsgList: its severity, the function that raised it and its text.
    /// </summary>
    internal class MsgElement
    {
        public enum Severity { Normal, Error, Warning, Debug }

        public Severity Level { get; set; }
        public string FunctioName { get; set; }
        public string Message { get; set; }
    }
}
