namespace VALVOLIX.Agent.Threads.Mining
{
    public class FilePosition
    {
        public FilePosition(string file, int position)
        {
            this.File = file;
            this.Position = position;
        }

        public string File { get; private set; }

        public int Position { get; set; }
    }
}
