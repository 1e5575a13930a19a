/*
 * Data holder that pairs a guide's key, title and description with its list of steps. The
 * constructor stores each argument as given, including null.
 */
using System.Collections.Generic;

namespace DalraVan.Modules.Tutorial.Model
{
    public class TutorialGuide
    {
        public string key { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public List<TutorialStep> steps { get; set; }

        public TutorialGuide(string key, string title, string description, List<TutorialStep> steps)
        {
            this.key = key;
            this.title = title;
            this.description = description;
            this.steps = steps;
        }
    }
}
