/*
 * Names a class and its assembly by string, with a collection type to hold several.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Web.Enhancements.Rest.WebControls
{
    public class ClassReferenceCollection : Collection<ClassReference> {
        public ClassReferenceCollection() {
        }
    }

    [DefaultProperty("FullClassName")]
    public class ClassReference
    {
        public string FullClassName { get; set; }
        public string Assembly { get; set; }

        /// <summary>
        /// Both start empty rather than null.
        /// </summary>
        public ClassReference()
        {
            FullClassName = "";
            Assembly = "";
        }
    }
}
