// Stand-in for SolidWorks (the host CAD system, not rebuilt here): the application, its documents,
// references, selection, configurations, dimensions, assemblies and face attributes, with only the
// members that the command server calls. Documents are saved as JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SolidWorks.Interop.cosworks;

namespace SolidWorks.Interop.sldworks
{
    public class SldWorks
    {
        // The application that selections and the simulation add-in work in.
        internal static SldWorks Current;

        /// <summary>
        /// A plain field here, so setting it shows or hides nothing, whereas in SolidWorks the
        /// Visible property shows or hides the application window.
        /// </summary>
        public bool Visible;
        private readonly List<ModelDoc2> docs = new List<ModelDoc2>(); // the active document last
        private readonly Dictionary<string, int> newTitles = new Dictionary<string, int>();
        private SimulationAddIn simulation;

        public SldWorks() { Current = this; }

        public object ActiveDoc => docs.LastOrDefault();

        public int GetDocumentCount() => docs.Count;

        /// <summary>
        /// Empty body: both arguments are ignored, whereas SolidWorks changes the named user
        /// preference.
        /// </summary>
        public void SetUserPreferenceToggle(int userPreferenceToggle, bool onFlag) { }

        public object NewDocument(string templateName, int paperSize, double width, double height)
        {
            string extension = Path.GetExtension(templateName.Replace('\\', '/')).ToUpperInvariant();
            ModelDoc2 doc = extension == ".ASMDOT" ? new AssemblyDoc() : extension == ".DRWDOT" ? new ModelDoc2() : new PartDoc();
            string title = doc is AssemblyDoc ? "Baugruppe" : doc is PartDoc ? "Teil" : "Zeichnung";
            newTitles[title] = newTitles.GetValueOrDefault(title) + 1;
            doc.Title = title + newTitles[title];
            foreach ((string name, double[] normal) in new[] { ("Ebene vorne", new[] { 0, 0, 1.0 }), ("Ebene oben", new[] { 0, 1.0, 0 }), ("Ebene rechts", new[] { 1.0, 0, 0 }) })
                doc.AddFeature(name, false).Normal = normal;
            doc.ConfigurationManager.AddConfiguration2("Standard", "", "", 0, "", "", false);
            doc.ActiveConfiguration = "Standard";
            return Activate(doc);
        }

        public object OpenDoc6(string fileName, int type, int options, string configuration, ref int errors, ref int warnings)
        {
            string path = FullPath(fileName);
            ModelDoc2 doc = FindOpen(fileName) ?? (File.Exists(path) ? ModelDoc2.Load(path) : null);
            if (doc == null)
            {
                errors = 2; // file not found
                return null;
            }
            return Activate(doc);
        }

        public object ActivateDoc2(string name, bool silent, ref int errors)
        {
            ModelDoc2 doc = Find(name);
            return doc == null ? null : Activate(doc);
        }

        public void CloseDoc(string name) => docs.Remove(Find(name));

        /// <summary>
        /// Every document is dropped and includeUnsaved is ignored, whereas SolidWorks leaves
        /// documents with unsaved changes open when it is false.
        /// </summary>
        public bool CloseAllDocuments(bool includeUnsaved)
        {
            docs.Clear();
            return true;
        }

        public object DefineAttribute(string name) => new AttributeDef { Name = name };

        public object GetMathUtility() => new MathUtility();

        /// <summary>
        /// A fixed revision string, whereas SolidWorks reports the revision of the running
        /// installation.
        /// </summary>
        public string RevisionNumber() => "32.0.0";

        /// <summary>
        /// The directory of this program, whereas SolidWorks gives the folder of its own
        /// installation.
        /// </summary>
        public string GetExecutablePath() => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public int LoadAddIn(string fileName)
        {
            if (!Path.GetFileName(fileName.Replace('\\', '/')).Equals("cosworks.dll", StringComparison.OrdinalIgnoreCase))
                return 2;
            simulation ??= new SimulationAddIn();
            return 0;
        }

        public object GetAddInObject(string clsid)
        {
            string versioned = "SldWorks.Simulation." + (int.Parse(RevisionNumber().Split('.')[0]) - 15);
            return clsid == "SldWorks.Simulation" || clsid == versioned ? simulation : null;
        }

        internal ModelDoc2 FindOpen(string fileName) => docs.FirstOrDefault(d => d.FilePath == FullPath(fileName));

        // Backslashes count as separators, so Windows paths work here too.
        internal static string FullPath(string fileName) => Path.GetFullPath(fileName.Replace('\\', '/'));

        private ModelDoc2 Find(string name) =>
            docs.FirstOrDefault(d => string.Equals(d.Title, name, StringComparison.OrdinalIgnoreCase)) ?? FindOpen(name);

        private ModelDoc2 Activate(ModelDoc2 doc)
        {
            docs.Remove(doc);
            docs.Add(doc);
            return doc;
        }
    }

    public class ModelDoc2
    {
        // What the document holds; SaveAs3 writes these public fields, and nothing else.
        public Guid Id = Guid.NewGuid();
        public string Title, FilePath, ActiveConfiguration;
        public List<Feature> Features = new List<Feature>();
        public List<Configuration> Configurations = new List<Configuration>();
        public List<Dimension> Dimensions = new List<Dimension>();
        public Dictionary<string, int> NameCounters = new Dictionary<string, int>();
        public List<object> References = new List<object>();
        public Sketch ActiveSketch;
        internal List<(object Item, int Mark, double[] Point)> Selection = new List<(object, int, double[])>();

        public SketchManager SketchManager => new SketchManager(this);
        public FeatureManager FeatureManager => new FeatureManager(this);
        public ModelDocExtension Extension => new ModelDocExtension(this);
        public SelectionMgr SelectionManager => new SelectionMgr(this);
        public SelectionMgr ISelectionManager => SelectionManager;
        public ConfigurationManager ConfigurationManager => new ConfigurationManager(this);

        public string GetTitle() => Title;

        public void ClearSelection2(bool all) => Selection.Clear();

        public object GetActiveConfiguration() => GetConfigurationByName(ActiveConfiguration);

        public object GetConfigurationByName(string name) => Configurations.FirstOrDefault(c => c.Name == name);

        public bool ShowConfiguration2(string name)
        {
            if (GetConfigurationByName(name) == null)
                return false;
            ActiveConfiguration = name;
            return true;
        }

        /// <summary>
        /// Returns true without rebuilding anything, whereas SolidWorks rebuilds the model.
        /// </summary>
        public bool ForceRebuild3(bool topOnly) => true;

        public object FeatureByPositionReverse(int position) =>
            position < Features.Count ? Features[Features.Count - 1 - position] : null;

        public object Parameter(string name) =>
            Dimensions.FirstOrDefault(d => d.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

        public void BlankRefGeom()
        {
            foreach (Feature feature in Selected<Feature>().Where(f => f.Normal != null || f.Direction != null))
                feature.Hidden = true;
        }

        // The axis where the two selected planes meet; it is left selected.
        public bool InsertAxis2(bool autoSize)
        {
            List<(double[] Origin, double[] Normal)> planes = Selection.Select(s => PlaneOf(s.Item)).Where(p => p.Normal != null).ToList();
            if (planes.Count < 2)
                return false;
            double[] n1 = planes[0].Normal, n2 = planes[1].Normal, direction = Vec.Cross(n1, n2);
            double length2 = Vec.Dot(direction, direction);
            if (length2 < 1e-12)
                return false;
            double[] point = Vec.Mul(Vec.Add(Vec.Mul(Vec.Cross(n2, direction), Vec.Dot(n1, planes[0].Origin)),
                                             Vec.Mul(Vec.Cross(direction, n1), Vec.Dot(n2, planes[1].Origin))), 1 / length2);
            Feature axis = AddFeature("Achse", true);
            axis.Origin = point;
            axis.Direction = Vec.Unit(direction);
            Select(axis, false, 0, null);
            return true;
        }

        public void SketchAddConstraints(string idConstraint)
        {
            foreach (Entity entity in Selected<Entity>())
                (entity.Relations ??= new List<string>()).Add(idConstraint);
        }

        // A dimension of the selected sketch entities, named D1@<sketch>, D2@<sketch>, ...
        public object AddDimension2(double x, double y, double z)
        {
            if (ActiveSketch == null)
                return null;
            Dimension dimension = new Dimension
            {
                Name = "D" + ++ActiveSketch.DimensionCount + "@" + ActiveSketch.Feature.Name,
                Entities = Selected<object>().ToList()
            };
            Dimensions.Add(dimension);
            return new DisplayDimension { Dimension = dimension };
        }

        /// <summary>
        /// Version and options are ignored and 0 is returned after a completed write, whereas
        /// SolidWorks returns error flags when a save fails.
        /// </summary>
        public int SaveAs3(string name, int version, int options)
        {
            FilePath = SldWorks.FullPath(name);
            Title = Path.GetFileName(FilePath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, typeof(ModelDoc2), JsonSettings));
            return 0;
        }

        internal static ModelDoc2 Load(string path)
        {
            ModelDoc2 doc = (ModelDoc2)JsonConvert.DeserializeObject(File.ReadAllText(path), typeof(ModelDoc2), JsonSettings);
            doc.FilePath = path;
            doc.Title = Path.GetFileName(path);
            return doc;
        }

        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new PublicFieldsResolver(),
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore
        };

        private class PublicFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
        }

        internal Feature AddFeature(string name, bool numbered)
        {
            if (numbered)
            {
                NameCounters[name] = NameCounters.GetValueOrDefault(name) + 1;
                name += NameCounters[name];
            }
            Feature feature = new Feature { Name = name };
            Features.Add(feature);
            return feature;
        }

        internal void Select(object item, bool append, int mark, double[] point)
        {
            if (!append)
                Selection.Clear();
            Selection.RemoveAll(s => s.Item == item);
            Selection.Add((item, mark, point));
        }

        internal IEnumerable<T> Selected<T>() => Selection.Select(s => s.Item).OfType<T>();

        // The plane of a plane feature or a plane face: a point on it (the closest to the model origin for a face) and its normal.
        internal static (double[] Origin, double[] Normal) PlaneOf(object item) => item switch
        {
            Feature { Normal: not null } plane => (plane.Origin ?? new double[3], plane.Normal),
            Face2 { Kind: 0 } face => (Vec.Mul(face.Normal, Vec.Dot(face.Origin, face.Normal)), face.Normal),
            _ => (null, null)
        };
    }

    public class PartDoc : ModelDoc2
    {
        // One solid body with every feature's faces, once a feature has made faces.
        public object GetBodies2(int bodyType, bool visibleOnly) =>
            Features.Any(f => f.Faces != null) ? new object[] { new Body2 { Part = this } } : null;

        public object FeatureByName(string name) =>
            Features.FirstOrDefault(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    public interface IAssemblyDoc
    {
        object AddComponent5(string compName, int configOption, string newConfigName, bool useConfigForPartReferences, string existingConfigName, double x, double y, double z);
        object AddMate5(int mateType, int align, bool flip, double distance, double distanceMax, double distanceMin, double ratioNumerator, double ratioDenominator, double angle, double angleMax, double angleMin, bool positioningOnly, bool lockRotation, int widthOption, out int errorStatus);
        object GetComponents(bool topLevelOnly);
    }

    public class AssemblyDoc : ModelDoc2, IAssemblyDoc
    {
        public List<Component2> Components = new List<Component2>();
        public List<Mate2> Mates = new List<Mate2>();

        // The open document of that path becomes a component "<file name>-<n>"; an assembly brings its components as children.
        public object AddComponent5(string compName, int configOption, string newConfigName, bool useConfigForPartReferences, string existingConfigName, double x, double y, double z)
        {
            ModelDoc2 doc = SldWorks.Current.FindOpen(compName);
            if (doc == null)
                return null;
            string name = Path.GetFileNameWithoutExtension(doc.FilePath) + "-";
            name += Components.Count(c => c.Name2.StartsWith(name)) + 1;
            Component2 component = Component2.Of(doc, name, useConfigForPartReferences ? existingConfigName : doc.ActiveConfiguration, null);
            component.Position = new[] { x, y, z };
            Components.Add(component);
            return component;
        }

        /// <summary>
        /// Every numeric argument, flip, lockRotation and widthOption are ignored and no component
        /// moves; only the type, alignment and selection are recorded, whereas SolidWorks positions
        /// the components by the mate.
        /// </summary>
        public object AddMate5(int mateType, int align, bool flip, double distance, double distanceMax, double distanceMin, double ratioNumerator, double ratioDenominator, double angle, double angleMax, double angleMin, bool positioningOnly, bool lockRotation, int widthOption, out int errorStatus)
        {
            Mate2 mate = new Mate2 { Type = mateType, Alignment = align, Entities = Selected<object>().ToList() };
            errorStatus = mate.Entities.Count < 2 ? 1 : 0;
            if (errorStatus != 0)
                return null;
            Mates.Add(mate);
            return mate;
        }

        public object GetComponents(bool topLevelOnly) =>
            (topLevelOnly ? Components : Components.SelectMany(c => c.WithDescendants())).ToArray<object>();
    }

    public class Mate2
    {
        public int Type, Alignment;
        public List<object> Entities;
    }

    public class Component2
    {
        public string Name2, Configuration;
        public ModelDoc2 Doc;
        public Component2 Parent;
        public List<Component2> Children = new List<Component2>();
        public double[] Position, MaterialPropertyValues;

        internal static Component2 Of(ModelDoc2 doc, string name, string configuration, Component2 parent)
        {
            Component2 component = new Component2 { Name2 = name, Doc = doc, Configuration = configuration, Parent = parent };
            if (doc is AssemblyDoc assembly)
                component.Children = assembly.Components.Select(c => Of(c.Doc, name + "/" + c.Name2, c.Configuration, component)).ToList();
            return component;
        }

        internal IEnumerable<Component2> WithDescendants() => Children.SelectMany(c => c.WithDescendants()).Prepend(this);

        public object GetBodies3(int bodyType, out object bodiesInfo)
        {
            bodiesInfo = null;
            return (Doc as PartDoc)?.GetBodies2(bodyType, true);
        }

        public object GetChildren() => Children.ToArray<object>();

        public Component2 GetParent() => Parent;

        public bool SetMaterialPropertyValues2(object materialPropertyValues, int configurationOption, object configurationNames)
        {
            MaterialPropertyValues = (double[])materialPropertyValues;
            return true;
        }
    }

    public class Configuration
    {
        public string Name;
        public ModelDoc2 Doc;

        // A root whose children are the assembly's top-level components; none in a part.
        public object GetRootComponent3(bool resolve) =>
            Doc is AssemblyDoc assembly ? new Component2 { Name2 = Doc.Title, Children = assembly.Components } : null;
    }

    public class ConfigurationManager
    {
        private readonly ModelDoc2 doc;

        internal ConfigurationManager(ModelDoc2 doc) { this.doc = doc; }

        public object AddConfiguration2(string name, string comment, string alternateName, int options, string parentConfigName, string description, bool rebuild)
        {
            Configuration configuration = new Configuration { Name = name, Doc = doc };
            doc.Configurations.Add(configuration);
            return configuration;
        }
    }

    public class ModelDocExtension
    {
        private readonly ModelDoc2 doc;

        internal ModelDocExtension(ModelDoc2 doc) { this.doc = doc; }

        // The document's id and the object's place in its reference list: 20 bytes.
        public object GetPersistReference3(object dispatch)
        {
            if (dispatch == null)
                return null;
            int index = doc.References.IndexOf(dispatch);
            if (index < 0)
            {
                index = doc.References.Count;
                doc.References.Add(dispatch);
            }
            return doc.Id.ToByteArray().Concat(BitConverter.GetBytes(index)).ToArray();
        }

        public object GetObjectByPersistReference3(object persistId, out int errorCode)
        {
            byte[] bytes = (byte[])persistId;
            int index = bytes.Length == 20 && new Guid(bytes.AsSpan(0, 16)) == doc.Id ? BitConverter.ToInt32(bytes, 16) : -1;
            errorCode = index >= 0 && index < doc.References.Count ? 0 : 1;
            return errorCode == 0 ? doc.References[index] : null;
        }

        /// <summary>
        /// Only features are found, by name alone; type, coordinates, callout and selectOption are
        /// ignored, whereas SolidWorks selects other entity types too and can pick by coordinates.
        /// </summary>
        public bool SelectByID2(string name, string type, double x, double y, double z, bool append, int mark, object callout, int selectOption)
        {
            Feature feature = doc.Features.FirstOrDefault(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (feature != null)
                doc.Select(feature, append, mark, null);
            return feature != null;
        }
    }

    public class SelectionMgr
    {
        private readonly ModelDoc2 doc;

        internal SelectionMgr(ModelDoc2 doc) { this.doc = doc; }

        public int GetSelectedObjectCount2(int mark) => doc.Selection.Count(s => mark == -1 || s.Mark == mark);

        public object GetSelectedObject6(int index, int mark) =>
            doc.Selection.Where(s => mark == -1 || s.Mark == mark).Select(s => s.Item).ElementAtOrDefault(index - 1);

        public object CreateSelectData() => new SelectData();
    }

    public class SelectData
    {
        public double X, Y, Z;
    }

    public class Dimension
    {
        public string Name;
        public double SystemValue;
        public List<object> Entities;

        /// <summary>
        /// Both configuration arguments are ignored, so the value holds for the whole document,
        /// whereas SolidWorks applies it only to the configurations named.
        /// </summary>
        public int SetSystemValue3(double value, int whichConfigurations, object configNames)
        {
            SystemValue = value;
            return 0;
        }
    }

    public class DisplayDimension
    {
        internal Dimension Dimension;

        public object GetDimension() => Dimension;
    }

    public class AttributeDef
    {
        public string Name;
        public Dictionary<string, double> Parameters = new Dictionary<string, double>();

        /// <summary>
        /// Type and options are ignored and every parameter is kept as a double, whereas SolidWorks
        /// also defines parameters of other types.
        /// </summary>
        public bool AddParameter(string name, int type, double defaultValue, int options)
        {
            Parameters[name] = defaultValue;
            return true;
        }

        /// <summary>
        /// Registers nothing and returns true, and CreateInstance5 here works without it, whereas
        /// SolidWorks needs a registered definition before instances can be made.
        /// </summary>
        public bool Register() => true;

        // An instance on an entity (a face), with the definition's parameters at their defaults.
        public object CreateInstance5(object ownerDoc, object ownerObj, string name, int options, int configurationOption)
        {
            Attribute attribute = new Attribute { Definition = Name, Name = name, Values = new Dictionary<string, double>(Parameters) };
            Entity owner = (Entity)ownerObj;
            (owner.Attributes ??= new List<Attribute>()).Add(attribute);
            return attribute;
        }
    }

    public class Attribute
    {
        public string Definition, Name;
        public Dictionary<string, double> Values;

        public object GetParameter(string name) => Values.ContainsKey(name) ? new Parameter { Attribute = this, Name = name } : null;
    }

    public class Parameter
    {
        internal Attribute Attribute;
        internal string Name;

        public double GetDoubleValue() => Attribute.Values[Name];

        public bool SetDoubleValue2(double value, int configurationOption, string configurationName)
        {
            Attribute.Values[Name] = value;
            return true;
        }
    }
}
