/*
 * Plain holder for a script's name and path, both defaulting to empty strings; DefaultProperty
 * marks Path as the default property for design-time tools.
 */
namespace Web.Enhancements.Rest.WebControls
{
    [System.ComponentModel.DefaultProperty("Path")]
    public class ScriptReference
    {
        public string Name 
        {  
            get;
            set;
        }

        public string Path 
        { 
            get; 
            set; 
        }

        public ScriptReference()
        {
            Name = "";
            Path = "";
        }
    }
}
