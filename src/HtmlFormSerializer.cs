/*
 * Builds an object of a given type from form or query name/value pairs by matching each public
 * property to a key and converting the text to the property's type. Array properties take every
 * value under their key, and other properties take the single indexed value.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;

namespace Web.Enhancements.Rest
{
    public class HtmlFormSerializer
    {
        public HtmlFormSerializer()
        {
        }

        public object Deserialize(NameValueCollection collection, Type targetType)
        {
            // The target type needs a public parameterless constructor, or Activator throws before
            // any property is read.
            object result = Activator.CreateInstance(targetType);

            PropertyInfo[] properties = targetType.GetProperties();
            
            foreach (var prop in properties)
            {
                bool isRequired = false;
                string keyName = prop.Name;
                

                // A non-empty mapping name on the binding attribute replaces the property name as
                // the lookup key, and the attribute also says whether a missing key is an error.
                var attr = prop.GetCustomAttributes(typeof(PropertyWebBinding), true);
                if (attr != null && attr.Length > 0)
                {
                    PropertyWebBinding binding = attr[0] as PropertyWebBinding;
                    if (binding.MappingName.Length > 0)
                        keyName = binding.MappingName;

                    isRequired = binding.IsRequired;
                }

                if (prop.PropertyType.IsArray)
                {
                    // GetValues returns each repeated value separately, so "ids=1&ids=2" fills an
                    // int[] property with {1, 2}.
                    var values = collection.GetValues(keyName);
                    if (values == null)
                    {
                        if (isRequired)
                            throw new InvalidOperationException(string.Format("Property {0} is missing.", keyName));
                        // A missing optional array is skipped and keeps whatever the constructor
                        // left, usually null.
                        continue;
                    }
                    var itemType = prop.PropertyType.GetElementType();

                    var newArray = Array.CreateInstance(itemType, values.Length);
                    for (int i = 0; i < values.Length; i++)
                    {
                        var stringValue = values[i];
                        newArray.SetValue(ScalarFormatter.FromString(stringValue, itemType), i);
                    }

                    prop.SetValue(result, newArray, null);
                }
                else
                {
                    // For a repeated key the indexer joins the values with commas, so a scalar
                    // property receives "1,2" as one string.
                    var value = collection[keyName];
                    if (value != null)
                        prop.SetValue(result, ScalarFormatter.FromString(value, prop.PropertyType), null);
                    else if (isRequired)
                        throw new InvalidOperationException(string.Format("Property {0} is missing.", keyName));
                }
            }
            return result;
        }

        
    }
}
