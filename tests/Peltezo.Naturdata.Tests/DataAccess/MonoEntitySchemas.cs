using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data.Common;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Peltezo.Naturdata.Tests.DataAccess
{
    /// <summary>
    /// Mono's System.Data.Entity carries none of the XML schemas Entity Framework validates models against. It asks
    /// AppDomain.ResourceResolve for them; this answers with an assembly holding schemas that accept any content
    /// (the provider manifest's must declare its root element), and lets Mono's configuration swap happen up front. It runs when the test assembly loads, before any test touches
    /// the model. On .NET Framework the resources are there and nothing is done.
    /// </summary>
    internal static class MonoEntitySchemas
    {
        private const string Any = "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"/>";
        private const string ProviderManifest = "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" targetNamespace=\"http://schemas.microsoft.com/ado/2006/04/edm/providermanifest\" elementFormDefault=\"qualified\">" +
            "<xs:element name=\"ProviderManifest\"><xs:complexType><xs:sequence><xs:any namespace=\"##any\" processContents=\"skip\" minOccurs=\"0\" maxOccurs=\"unbounded\"/></xs:sequence><xs:anyAttribute processContents=\"skip\"/></xs:complexType></xs:element></xs:schema>";
        private static readonly string[] Names = { "CodeGenerationSchema", "CSDLSchema_1", "CSDLSchema_1_1", "CSDLSchema_2", "CSDLSchema_3", "AnnotationSchema", "EntityStoreSchemaGenerator",
                                                   "SSDLSchema", "SSDLSchema_2", "SSDLSchema_3", "CSMSL_1", "CSMSL_2", "CSMSL_3", "ProviderServices.ProviderManifest" };

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Install()
        {
            if (Assembly.Load("System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089").GetManifestResourceNames().Any())
                return;
            var dir = Path.Combine(Path.GetTempPath(), "ef-schemas-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("EntitySchemas"), AssemblyBuilderAccess.Save, dir);
            var module = builder.DefineDynamicModule("EntitySchemas", "EntitySchemas.dll");
            foreach (var name in Names)
                module.DefineManifestResource("System.Data.Resources." + name + ".xsd", new MemoryStream(Encoding.UTF8.GetBytes(name == "ProviderServices.ProviderManifest" ? ProviderManifest : Any)), ResourceAttributes.Public);
            builder.Save("EntitySchemas.dll");
            var schemas = Assembly.LoadFile(Path.Combine(dir, "EntitySchemas.dll"));
            var names = schemas.GetManifestResourceNames();
            AppDomain.CurrentDomain.ResourceResolve += (sender, args) => names.Contains(args.Name) ? schemas : null;

            // Loading a model from res://*/ makes Entity Framework ask System.Web's hosting environment whether it runs
            // under ASP.NET; on Mono that swaps in the web configuration, which has neither these appSettings nor
            // system.data. Let that happen now, once the provider table is read, and put the settings back.
            DbProviderFactories.GetFactoryClasses();
            var settings = new NameValueCollection(ConfigurationManager.AppSettings);
            Type.GetType("System.Web.Hosting.HostingEnvironment, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", true)
                .GetMethod("MapPath").Invoke(null, new object[] { "~" });
            foreach (var key in settings.AllKeys.Where(k => ConfigurationManager.AppSettings[k] != settings[k]))
                ConfigurationManager.AppSettings.Set(key, settings[key]);
        }
    }
}
