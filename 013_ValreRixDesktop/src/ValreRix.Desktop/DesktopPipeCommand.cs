namespace ValreRix.Desktop
{
    public class DesktopPipeCommand
    {
        public string Name { get; set; }

        public string Content { get; set; }
    }
}
