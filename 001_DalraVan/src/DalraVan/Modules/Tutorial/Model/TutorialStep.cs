namespace DalraVan.Modules.Tutorial.Model
{
    /// <summary>
    /// One tour step; target is null when the step points at no element.
    /// </summary>
    public class TutorialStep
    {
        public string target { get; set; }
        public string title { get; set; }
        public string text { get; set; }

        // Applies a value before the step is measured, for screens driven by page parameters
        public string prepareTarget { get; set; }
        public string prepareValue { get; set; }

        // Opens a page before the step is measured, so the focused element exists
        public string openTarget { get; set; }

        // The explained element is a body of the page on top rather than the page behind it
        public bool closeTop { get; set; }

        /// <summary>
        /// Only title and text are required; the rest default to null or false.
        /// </summary>
        public TutorialStep(string title, string text, string target = null, string prepareTarget = null, string prepareValue = null, string openTarget = null, bool closeTop = false)
        {
            this.title = title;
            this.text = text;
            this.target = target;
            this.prepareTarget = prepareTarget;
            this.prepareValue = prepareValue;
            this.openTarget = openTarget;
            this.closeTop = closeTop;
        }
    }
}
