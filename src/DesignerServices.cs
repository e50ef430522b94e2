#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

#endregion

namespace DataDynamics.ActiveReports.Converter
{
    #region DesignerSerializationManager

    /// <summary>
    /// The serialization manager of a loaded report. It serves the loader's host and keeps a
    /// serialization session open until Terminate ends it.
    /// </summary>
    internal class DesignerSerializationManager : System.ComponentModel.Design.Serialization.DesignerSerializationManager
    {
        private const string CODEDOM_PROVIDER = "System.ComponentModel.Design.Serialization.CodeDomSerializationProvider";

        private IDisposable session;

        public DesignerSerializationManager(ConverterDesignerLoader loader) : base(loader.LoaderHost)
        {
            // The CodeDom serializers are found through this provider. The .NET Framework names it
            // in an attribute of CodeDomSerializer; Mono does not, so it is added here.
            Type providerType = typeof(CodeDomSerializer).Assembly.GetType(CODEDOM_PROVIDER);
            if (providerType != null)
            {
                object provider = Activator.CreateInstance(providerType, true);
                ((IDesignerSerializationManager)this).AddSerializationProvider((IDesignerSerializationProvider)provider);
            }
            session = CreateSession();
        }

        /// <summary>
        /// Ends the serialization session.
        /// </summary>
        public void Terminate(ICollection errors)
        {
            if (session != null)
            {
                session.Dispose();
                session = null;
            }
        }
    }

    #endregion

    #region EventBindingService

    /// <summary>
    /// Binds component events to handler methods named after the component and the event. The
    /// converter has no code editor, so there are no methods to offer or show.
    /// </summary>
    internal class EventBindingService : System.ComponentModel.Design.EventBindingService
    {
        public EventBindingService(IServiceProvider provider) : base(provider)
        {
        }

        protected override string CreateUniqueMethodName(IComponent component, EventDescriptor e)
        {
            return component.Site.Name + "_" + e.Name;
        }

        protected override ICollection GetCompatibleMethods(EventDescriptor e)
        {
            return new string[0];
        }

        protected override bool ShowCode()
        {
            return false;
        }

        protected override bool ShowCode(int lineNumber)
        {
            return false;
        }

        protected override bool ShowCode(IComponent component, EventDescriptor e, string methodName)
        {
            return false;
        }
    }

    #endregion

    #region TypeResolutionService

    /// <summary>
    /// Resolves type names by assembly qualified name, else in the assemblies already loaded.
    /// </summary>
    internal class TypeResolutionService : ITypeResolutionService
    {
        public Assembly GetAssembly(AssemblyName name)
        {
            return GetAssembly(name, false);
        }

        public Assembly GetAssembly(AssemblyName name, bool throwOnError)
        {
            return Assembly.Load(name);
        }

        public string GetPathOfAssembly(AssemblyName name)
        {
            return GetAssembly(name).Location;
        }

        public Type GetType(string name)
        {
            return GetType(name, false, false);
        }

        public Type GetType(string name, bool throwOnError)
        {
            return GetType(name, throwOnError, false);
        }

        public Type GetType(string name, bool throwOnError, bool ignoreCase)
        {
            Type type = Type.GetType(name, false, ignoreCase);
            if (type != null)
                return type;

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name, false, ignoreCase);
                if (type != null)
                    return type;
            }

            if (throwOnError)
                throw new TypeLoadException(name);
            return null;
        }

        public void ReferenceAssembly(AssemblyName name)
        {
        }
    }

    #endregion

    #region ResourceService

    /// <summary>
    /// Keeps the resources of a loaded report as a .resx held in the Resources stream.
    /// </summary>
    internal class ResourceService : IResourceService
    {
        private IDesignerHost host;
        private MemoryStream resources = new MemoryStream();
        private ResXResourceWriter writer = null;

        public ResourceService(IDesignerHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// The .resx of the resources written, empty when none were. Reading it closes the
        /// writer, which writes the .resx.
        /// </summary>
        public MemoryStream Resources
        {
            get
            {
                if (writer != null)
                    writer.Close();
                return resources;
            }
        }

        public IResourceReader GetResourceReader(CultureInfo info)
        {
            return null;
        }

        public IResourceWriter GetResourceWriter(CultureInfo info)
        {
            if (writer == null)
                writer = new ResXResourceWriter(resources);
            return writer;
        }
    }

    #endregion
}
