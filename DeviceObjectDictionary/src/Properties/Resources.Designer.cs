using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace DeviceObjectDictionary.Properties
{
    /// <summary>
    /// Strongly typed access to the localized strings of this library.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("DeviceObjectDictionary.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ObjectDictionary_GetSupportedProductCodesAsString__0___
        {
            get { return ResourceManager.GetString("ObjectDictionary_GetSupportedProductCodesAsString__0___", resourceCulture); }
        }

        internal static string ObjectDictionary_GetSupportedProductCodesAsString_Product_codes__
        {
            get { return ResourceManager.GetString("ObjectDictionary_GetSupportedProductCodesAsString_Product_codes__", resourceCulture); }
        }

        internal static string ObjectDictionary_GetSupportedSoftwareVersions__0_
        {
            get { return ResourceManager.GetString("ObjectDictionary_GetSupportedSoftwareVersions__0_", resourceCulture); }
        }

        internal static string ObjectDictionary_GetSupportedSoftwareVersionsAsString__0___
        {
            get { return ResourceManager.GetString("ObjectDictionary_GetSupportedSoftwareVersionsAsString__0___", resourceCulture); }
        }

        internal static string ObjectDictionary_GetSupportedSoftwareVersionsAsString_Software_version__
        {
            get { return ResourceManager.GetString("ObjectDictionary_GetSupportedSoftwareVersionsAsString_Software_version__", resourceCulture); }
        }

        internal static string ObjectDictionary_ObjectDictionary_Object_dictionary_parce_error__0_
        {
            get { return ResourceManager.GetString("ObjectDictionary_ObjectDictionary_Object_dictionary_parce_error__0_", resourceCulture); }
        }

        internal static string ObjectEntryDataTypeExtensions_MaxValueAsHexString__0x_0_
        {
            get { return ResourceManager.GetString("ObjectEntryDataTypeExtensions_MaxValueAsHexString__0x_0_", resourceCulture); }
        }
    }
}
