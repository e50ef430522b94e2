#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

#endregion

namespace DataDynamics.ActiveReports.Converter
{
    #region DesignerHost

    /// <summary>
    /// The designer host a report layout is loaded into. It is the loader's IDesignerLoaderHost
    /// and the container of the loaded components; the first component created is the root.
    /// Services added to it are its own, with the converter's services behind them.
    /// </summary>
    internal class DesignerHost : IDesignerLoaderHost, IContainer
    {
        private ServiceContainer services;
        private Hashtable sites = new Hashtable();
        private DesignerComponentCollection components;
        private IComponent rootComponent = null;
        private bool loading = false;

        public DesignerHost(IServiceProvider parentProvider)
        {
            services = new ServiceContainer(parentProvider);
            components = new DesignerComponentCollection(this);
        }

        /// <summary>
        /// The sites of the components, by name.
        /// </summary>
        internal Hashtable Sites
        {
            get { return sites; }
        }

        /// <summary>
        /// Runs the loader on this host.
        /// </summary>
        public void LoadDocument(DesignerLoader loader)
        {
            loading = true;
            loader.BeginLoad(this);
        }

        #region IDesignerLoaderHost

        public void EndLoad(string baseClassName, bool successful, ICollection errorCollection)
        {
            loading = false;
        }

        public void Reload()
        {
        }

        #endregion

        #region IDesignerHost

        public IContainer Container
        {
            get { return this; }
        }

        public bool InTransaction
        {
            get { return false; }
        }

        public bool Loading
        {
            get { return loading; }
        }

        public IComponent RootComponent
        {
            get { return rootComponent; }
        }

        public string RootComponentClassName
        {
            get { return rootComponent == null ? null : rootComponent.Site.Name; }
        }

        public string TransactionDescription
        {
            get { return null; }
        }

        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler LoadComplete;
        public event DesignerTransactionCloseEventHandler TransactionClosed;
        public event DesignerTransactionCloseEventHandler TransactionClosing;
        public event EventHandler TransactionOpened;
        public event EventHandler TransactionOpening;

        public void Activate()
        {
        }

        public IComponent CreateComponent(Type componentClass)
        {
            return CreateComponent(componentClass, null);
        }

        /// <summary>
        /// Creates a component of the given type and sites it in this host under the given name,
        /// or under its type name and a number when none is given.
        /// </summary>
        public IComponent CreateComponent(Type componentClass, string name)
        {
            IComponent component = (IComponent)Activator.CreateInstance(componentClass);
            Add(component, name);
            return component;
        }

        public DesignerTransaction CreateTransaction()
        {
            return CreateTransaction(null);
        }

        public DesignerTransaction CreateTransaction(string description)
        {
            throw new NotSupportedException();
        }

        public void DestroyComponent(IComponent component)
        {
            Remove(component);
            component.Dispose();
        }

        public IDesigner GetDesigner(IComponent component)
        {
            return null;
        }

        /// <summary>
        /// Resolves a type name through the registered type resolution service.
        /// </summary>
        public Type GetType(string typeName)
        {
            ITypeResolutionService typeResolution = GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
            if (typeResolution != null)
                return typeResolution.GetType(typeName);
            return Type.GetType(typeName);
        }

        #endregion

        #region IContainer

        public ComponentCollection Components
        {
            get { return components; }
        }

        public void Add(IComponent component)
        {
            Add(component, null);
        }

        public void Add(IComponent component, string name)
        {
            if (name == null)
                name = component.GetType().Name + (sites.Count + 1);

            DesignerSite site = new DesignerSite(this, component, name);
            component.Site = site;
            sites[name] = site;
            components.Add(site);

            if (rootComponent == null)
                rootComponent = component;
        }

        public void Remove(IComponent component)
        {
            ISite site = component.Site;
            if (site == null || site.Container != this)
                return;

            sites.Remove(site.Name);
            components.Remove(site);
            component.Site = null;
        }

        public void Dispose()
        {
            components.Clear();
            sites.Clear();
        }

        #endregion

        #region IServiceContainer

        public void AddService(Type serviceType, object serviceInstance)
        {
            services.AddService(serviceType, serviceInstance);
        }

        public void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            services.AddService(serviceType, serviceInstance, promote);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            services.AddService(serviceType, callback);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            services.AddService(serviceType, callback, promote);
        }

        public void RemoveService(Type serviceType)
        {
            services.RemoveService(serviceType);
        }

        public void RemoveService(Type serviceType, bool promote)
        {
            services.RemoveService(serviceType, promote);
        }

        /// <summary>
        /// Answers the host and container interfaces itself, and all else from its services.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IDesignerHost) || serviceType == typeof(IDesignerLoaderHost) || serviceType == typeof(IContainer))
                return this;
            return services.GetService(serviceType);
        }

        #endregion
    }

    #endregion

    #region DesignerSite

    /// <summary>
    /// The site of a component in a DesignerHost.
    /// </summary>
    internal class DesignerSite : ISite
    {
        private DesignerHost host;
        private IComponent component;
        private string name;

        public DesignerSite(DesignerHost host, IComponent component, string name)
        {
            this.host = host;
            this.component = component;
            this.name = name;
        }

        public IComponent Component
        {
            get { return component; }
        }

        public IContainer Container
        {
            get { return host; }
        }

        public bool DesignMode
        {
            get { return true; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public object GetService(Type serviceType)
        {
            return host.GetService(serviceType);
        }
    }

    #endregion
}
