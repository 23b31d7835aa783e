using System.Globalization;
using System.Diagnostics;
using System.Drawing;
using System.Resources;

[System.Diagnostics.DebuggerNonUserCode]
[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal sealed class LocalizedResources
{
    private static ResourceManager resourceManager;
    private static CultureInfo resourceCulture;

    internal LocalizedResources()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceManager, null))
        {
            ResourceManager temp = new ResourceManager("AlreLia.i18n.ResManager", typeof(LocalizedResources).Assembly);
            resourceManager = temp;
        }
        return resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(CultureInfo value)
    {
        resourceCulture = value;
    }

    internal static byte[] GetBinaryResource()
    {
        object obj = GetResourceManager().GetObject("app", resourceCulture);
        return ((byte[])(obj));
    }

    internal static Bitmap GetBitmap()
    {
        object obj = GetResourceManager().GetObject("icon", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
    }

    internal static string GetVersionString()
    {
        return GetResourceManager().GetString("version", resourceCulture);
    }

    internal static byte[] GetFragmentShaderBytes()
    {
        object obj = GetResourceManager().GetObject("alrelia", resourceCulture);
        return ((byte[])(obj));
    }

    internal static byte[] GetVertexShaderBytes()
    {
        object obj = GetResourceManager().GetObject("dilmun", resourceCulture);
        return ((byte[])(obj));
    }
}
