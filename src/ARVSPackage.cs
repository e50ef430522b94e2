#region Using directives

using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VSLangProj;
using EnvDTE;

#endregion

namespace DataDynamics.ActiveReports.Converter
{
	/// <summary>
	/// Pairs a layout file name with its code file name and the project items behind them; ToString
	/// returns only the layout file name, so any list that shows these entries displays that name.
	/// </summary>
	internal struct RpxFileInfo
	{
		public string rpxFileName;
		public string codeFileName;
		public EnvDTE.ProjectItem rpxItem;
		public EnvDTE.ProjectItem codeItem;

		public override string ToString()
		{
			return rpxFileName;
		}
	}

	/// <summary>
	/// Holds the same two file names without project items, and also displays as the layout file
	/// name.
	/// </summary>
	public struct MisterDRPX
	{
		public string rpxFileName;
		public string codeFileName;

		public override string ToString()
		{
			return rpxFileName;
		}
	}

    #region ConverterDesignerLoader

    [ComVisibleAttribute(false)]	
	internal class ConverterDesignerLoader : DesignerLoader
	{
		private bool dirty;
		private string fileName;
		private IDesignerLoaderHost host;

		private static readonly Attribute[] propertyAttributes = new Attribute[] {DesignOnlyAttribute.No};

		/// <summary>
		/// Leaves fileName null, which makes BeginLoad create a new report instead of loading a
		/// layout.
		/// </summary>
		public ConverterDesignerLoader()
		{
		}

		public ConverterDesignerLoader(string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");

			this.fileName = fileName;
		}

		public override void BeginLoad(IDesignerLoaderHost host)
		{
			if (host == null)
				throw new ArgumentNullException("SampleDesignerLoader.BeginLoad: Invalid designerLoaderHost.");

			this.host = host;

			ArrayList errorList = new ArrayList();
			bool successful = true;

			// These services are added to the host before the root component is created, so the
			// root and its sections are sited on a host that already offers them.
			host.AddService(typeof(IDesignerSerializationManager), new DesignerSerializationManager(this));
			host.AddService(typeof(IEventBindingService), new EventBindingService(host));
			host.AddService(typeof(ITypeResolutionService), new TypeResolutionService());
			host.AddService(typeof(CodeDomProvider), new Microsoft.CSharp.CSharpCodeProvider());
			host.AddService(typeof(IResourceService), new ResourceService(host));

			string baseClassName;
			IComponent root = null;

			try
			{
				root = host.CreateComponent(typeof(ActiveReport3));
			}catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
			// The root's site name is passed to EndLoad as the base class name.
			baseClassName = root.Site.Name;

			ActiveReport3 component = host.RootComponent as ActiveReport3;
			// A new report gets a ReportHeader, a Detail and a ReportFooter section, in that
			// order.
			if (fileName == null)//rpx is new, create all report section.
			{
				if (component != null)
				{
					Section section;

					section = host.CreateComponent(typeof(ReportHeader)) as Section;
					component.Sections.Add(section);

					section = host.CreateComponent(typeof(Detail)) as Section;
					component.Sections.Add(section);

					section = host.CreateComponent(typeof(ReportFooter)) as Section;
					component.Sections.Add(section);
				}
			}
			else
				component.LoadLayout(fileName);
	
			// Any later change, addition or removal of a component on the host sets dirty through
			// these handlers.
			IComponentChangeService onChange = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (onChange != null)
			{
				onChange.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
				onChange.ComponentAdded += new ComponentEventHandler(OnComponentAddedRemoved);
				onChange.ComponentRemoved += new ComponentEventHandler(OnComponentAddedRemoved);
			}
			host.EndLoad(baseClassName, successful, errorList);
			dirty = true;		
		}

		public override void Dispose() 
		{
			// Removing new delegate instances works because delegates are equal when their target
			// and method match, so the handlers added in BeginLoad are detached.
			IComponentChangeService onChange = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (onChange != null)
			{
				onChange.ComponentChanged -= new ComponentChangedEventHandler(OnComponentChanged);
				onChange.ComponentAdded -= new ComponentEventHandler(OnComponentAddedRemoved);
				onChange.ComponentRemoved -= new ComponentEventHandler(OnComponentAddedRemoved);
			}
		}

		public override void Flush()
		{
			if (dirty == false)
				return;
		}

		private void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
		{
			dirty = true;
		}

		private void OnComponentAddedRemoved(object sender, ComponentEventArgs ce)
		{
			dirty = true;
		}

		public object GetService(Type serviceType)
		{
			return host.GetService(serviceType);
		}

		public IDesignerLoaderHost LoaderHost
		{
			get { return host; }
		}

		/// <summary>
		/// Reads the RootDesignerSerializerAttribute on the root, resolves its serializer type
		/// through the host, creates it and serializes the root into a CodeTypeDeclaration; it
		/// returns null at the first step that yields nothing.
		/// </summary>
		public CodeTypeDeclaration GenerateInitializeComponent()
		{
			IComponent rootComponent = host.RootComponent;
			if (rootComponent == null)
				return null;

			AttributeCollection attributes = TypeDescriptor.GetAttributes(rootComponent);
			RootDesignerSerializerAttribute a = attributes[typeof(RootDesignerSerializerAttribute)] as RootDesignerSerializerAttribute;

			if (a == null)
				return null;

			Type rootSerializerType = host.GetType(a.SerializerTypeName);

			if (rootSerializerType == null)
				return null;

			CodeDomSerializer serializer = Activator.CreateInstance(rootSerializerType) as CodeDomSerializer;

			if (serializer == null)
				return null;

			IDesignerSerializationManager sm = host.GetService(typeof(IDesignerSerializationManager)) as IDesignerSerializationManager;

			if (sm == null)
				return null;

			CodeTypeDeclaration type = serializer.Serialize(sm, rootComponent) as CodeTypeDeclaration;

			return type;
		}

		internal MemoryStream GenerateResources()
		{
			// The service is cast to the concrete ResourceService, so a different IResourceService
			// implementation makes this method return null.
			ResourceService resourceService = host.GetService(typeof(IResourceService)) as ResourceService;

			if (resourceService != null)
			{
				resourceService.Resources.Flush();
				return resourceService.Resources;
			}

			return null;
		}
	}
	#endregion

	#region DesignerComponentCollection
	/// <summary>
	/// Lists the components of the host's sites as they are at construction; Add, Remove and Clear
	/// keep the list in step afterwards.
	/// </summary>
	internal class DesignerComponentCollection : ComponentCollection
	{
		private DesignerHost host;

		internal DesignerComponentCollection(DesignerHost host) : base(new IComponent[0])
		{
			this.host = host;

			if (this.host.Sites != null)
			{
				foreach (ISite s in this.host.Sites.Values)
				{
					InnerList.Add(s.Component);
				}
			}
		}

		/// <summary>
		///     Retrieves the component in this collection with the given name.
		/// </summary>
		public override IComponent this[string name]
		{
			get
			{
				if (name == null)
				{
					return null;
				}

				// An empty name stands for the root component, so this["" ] returns
				// host.RootComponent.
				if (name.Length == 0)
				{
					return host.RootComponent;
				}

				// A missing name, or an entry that is not an ISite, gives null.
				ISite s = host.Sites[name] as ISite;
				if (s != null)
				{
					return s.Component;
				}
				return null;
			}
		}

		internal void Add(ISite site)
		{
			InnerList.Add(site.Component);
		}

		internal void Clear()
		{
			InnerList.Clear();
		}

		internal void Remove(ISite site)
		{
			InnerList.Remove(site.Component);
		}
	}
	#endregion

}
