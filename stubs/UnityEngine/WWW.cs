// Part of the headless stand-in for the Unity engine: WWW, with no network: done at once, its texture a blank placeholder named after the URL.
namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        public readonly string url;

        public WWW(string url)
        {
            this.url = url;
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public Texture2D texture
        {
            get { return new Texture2D() { name = url }; }
        }
    }
}
