// Stand-in for Adsjumbo.Core, the ad service, which is not rebuilt: it keeps the panels' settings
// and shows no ads.
namespace Adsjumbo.Core
{
    public class AdsjumboCore
    {
        public string ApplicationId { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public bool IsShow { get; set; } = true;
    }

    public class AdsjumboHelper
    {
        private readonly AdsjumboCore[] panels;

        public AdsjumboHelper(int refreshSeconds, AdsjumboCore[] panels)
        {
            this.panels = panels;
        }

        public void Close()
        {
            foreach (var panel in panels)
            {
                panel.IsShow = false;
            }
        }

        public void Close(int index)
        {
            panels[index].IsShow = false;
        }

        public void Update(int index)
        {
            panels[index].IsShow = true;
        }

        /// <summary>
        /// No ad process ever runs here.
        /// </summary>
        public bool IsRunProcess(int index)
        {
            return false;
        }

        public void MoveAdsjumbo(int index, int left, int top)
        {
            panels[index].Left = left;
            panels[index].Top = top;
        }
    }
}
