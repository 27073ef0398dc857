/*
 * Ordered list of ScriptReference items that adds nothing to Collection<T>.
 */
using System.Collections.ObjectModel;

namespace Web.Enhancements.Rest.WebControls
{
    public class ScriptReferenceCollection : Collection<ScriptReference>
    {
        public ScriptReferenceCollection()
            : base()
        {
        }
    }
}
