using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Hardware {
	[Serializable]
	public class RendererLibrary {
		/// <summary> Assembly name (i.e. Meltavex.PACS.Graphics.DirectX3D9) </summary>
		[XmlAttribute]
		public string Name { get; set; }

		/// <summary> Last section of the full assembly name (i.e. DirectX3D9) </summary>
		[XmlIgnore]
		public string ShortName { get { return Name.Substring(1 + Name.LastIndexOf('.')); } }

		[XmlAttribute]
		public bool Software { get; set; }

		[XmlAttribute]
		public string Version { get; set; }

		[XmlAttribute]
		public Guid Id { get; set; }

		[XmlAttribute]
		public string WrapperName { get; set; }
		[XmlAttribute]
		public string WrapperVersion { get; set; }
		[XmlAttribute]
		public string UnmanagedName { get; set; }
		[XmlAttribute]
		public string UnmanagedVersion { get; set; }

		List<GraphicsCaps> _caps = new List<GraphicsCaps>();
		[XmlElement("GraphicsCaps")]
		public List<GraphicsCaps> Caps { get { return _caps; } }

		/// <summary> Default constructor </summary>
		public RendererLibrary() {}

		/// <summary> Constructs a single instance of an IGraphicsProvider, not bound to any particular display </summary>
		public IGraphicsProvider ConstructGraphicsProvider()
		{
			// grab these variables that will be serialized along this instance
			UpdateAssemblyAttributes();

			// UpdateAssemblyAttributes already constructs and disposes one provider; a second,
			// separate instance is returned here.
			return ConstructGraphicsProvider(Name, Software);
		}

		/// <summary> Constructs a single instance of an IGraphicsProvider, not bound to any particular display </summary>
		public static IGraphicsProvider ConstructGraphicsProvider(string assemblyName, bool software = false)
		{
			// Any load or construction failure is swallowed and the method returns null, so
			// callers have to check for null.
			try
			{
				var assembly = Assembly.Load(assemblyName);
				string graphicsProviderTypeName = GetGraphicsProviderTypeName(assembly);
				if (!string.IsNullOrEmpty(graphicsProviderTypeName))
				{
					// The provider type must have a constructor that takes (bool software). The
					// overload below needs (string screenId, bool software) instead.
					return (IGraphicsProvider)(assembly.CreateInstance(graphicsProviderTypeName, false,
						BindingFlags.Default, null, new object[] { software }, null, null));
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary> Constructs an instance of an IGraphicsProvider, connected with the given screen ID </summary>
		public static IGraphicsProvider ConstructGraphicsProvider(string assemblyName, string screenId, bool software = false)
		{
			try
			{
				var assembly = Assembly.Load(assemblyName);
				string graphicsProviderTypeName = GetGraphicsProviderTypeName(assembly);
				if (!string.IsNullOrEmpty(graphicsProviderTypeName))
				{
					return (IGraphicsProvider)(assembly.CreateInstance(graphicsProviderTypeName, false,
						BindingFlags.Default, null, new object[] { screenId, software }, null, null));
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// The first type in the assembly named exactly "GraphicsProvider" is used, whatever its
		/// namespace. The result is null if none is found.
		/// </summary>
		static string GetGraphicsProviderTypeName(Assembly assembly)
		{
			string graphicsProviderTypeName = "";
			Type[] types = null;
			try
			{
				types = assembly.GetTypes();
			}
			catch (Exception reflectionTypeLoadException)
			{
				if (reflectionTypeLoadException is ReflectionTypeLoadException)
				{
					// When some types fail to load, the ones that did load are still searched.
					// Entries in that array can be null.
					types = (reflectionTypeLoadException as ReflectionTypeLoadException).Types;
				}
			}
			if (types != null)
			{
				foreach (var type in types)
				{
					if (type.Name == "GraphicsProvider")
					{
						graphicsProviderTypeName = type.FullName;
						break;
					}
				}
			}
			if (!string.IsNullOrEmpty(graphicsProviderTypeName))
			{
				return graphicsProviderTypeName;
			}
			return null;
		}

		/// <summary>
		/// Loads a Renderer library and fills in attributes of this instance (i.e. caps, version info, etc)
		/// </summary>
		void UpdateAssemblyAttributes()
		{
			try
			{
				var assembly = Assembly.Load(Name);

				using (var provider = ConstructGraphicsProvider(Name, Software))
				{
					// If no provider can be constructed, every attribute is left unset and Caps
					// stays empty.
					if (provider == null)
						return;

					// file wide version
					Version = assembly.GetName().Version.ToString();
					// degrade into file-wide versioning
					Id = GetType().Module.ModuleVersionId;
					// graphics information
					WrapperName = provider.WrapperName;
					WrapperVersion = provider.WrapperVersion;
					UnmanagedName = provider.UnmanagedName;
					UnmanagedVersion = provider.UnmanagedVersion;
					// Each call adds another caps entry, so calling this twice on one instance
					// leaves duplicates in Caps.
					Caps.Add(provider.GraphicsCaps);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary> Constructs a new RendererLibrary instance from an assembly name (i.e. Meltavex.PACS.Graphics.Blah) </summary>
		public static RendererLibrary FromAssembly(string assemblyName, bool loadRenderer = true, bool software = false) {
			var providerInfo = new RendererLibrary();
			providerInfo.Name = assemblyName;
			providerInfo.Software = software;
			if (loadRenderer) {
				providerInfo.UpdateAssemblyAttributes();
			}
			return providerInfo;
		}
	}
}
