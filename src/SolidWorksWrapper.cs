/*
 * Drives a running SolidWorks session through static commands that build sketches, part features,
 * assemblies and simulation results, each reading the active document through swApp, which
 * connectToSolidWorks must set first. Geometry handed back to the caller is a Base64 persistent
 * reference made by the addAttributeTo... helpers. Later commands turn such strings back into
 * objects with findSketchElementByAttribute, looked up in whatever document is active at that
 * time. Many commands work on the current selection: the select methods append to it and a
 * following call such as assembly_addConstraint consumes it, while feature commands take the
 * newest feature in the tree as their sketch. Drawing commands open a sketch on "Ebene Vorne" when
 * none is active, and sketch_create keeps its fixed origin point in shared state for
 * sketch_getOrigin.
 */
using System;
using System.Collections.Generic;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.cosworks;
using SolidWorks.Interop.swconst;
using System.Linq;

public static partial class SolidWorksWrapper
{
    /// <summary>
    /// The running SolidWorks application, set by connectToSolidWorks. Every command reads
    /// ActiveDoc through it, so it must be set before any other call, and a command acts on
    /// whichever document is active at that moment.
    /// </summary>
    public static SldWorks swApp;
    /// <summary>
    /// Fixed point at the sketch origin made by the latest sketch_create. Each new sketch replaces
    /// it, and it stays null until the first sketch is created.
    /// </summary>
    private static SketchPoint sketch_origin;
    /// <summary>
    /// Attribute definition registered by addSpezialAttribute during connectToSolidWorks.
    /// </summary>
    private static AttributeDef attrDef;

    
    /// <summary>
    /// Appends to the selection a planar face of the component's first solid body whose bounding
    /// box, widened by 0.00001 on every side, holds the point (x, y, z). The loop does not stop at
    /// a match, so when several boxes hold the point, the last matching face in GetFaces order is
    /// selected. Because the selection is appended, two such calls followed by
    /// assembly_addConstraint mate the two faces.
    /// </summary>
    public static string assembly_selectFaceOnPosition(string component, double x, double y, double z)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        // component is a Base64 reference from addAttributeToFeatureElement or
        // addAttributeToComponentElement, resolved in the active document.
        Component2 swComp = (Component2)findSketchElementByAttribute(component);

        // Only bodies[0] is searched, so a component's other solid bodies are not looked at.
        Object[] bodies = (object[])swComp.GetBodies3((int)swBodyType_e.swSolidBody, out _);
        Body2 swBody = (Body2)bodies[0];

        Object[] faces = (object[])swBody.GetFaces();

        Entity face = null;

        foreach (Face2 swFace in faces)
        {
            // GetBox gives [xmin, ymin, zmin, xmax, ymax, zmax]. The test below checks each
            // coordinate against its pair, for example x against box[0] and box[3].
            double[] box = (double[])swFace.GetBox();

            if (swFace.GetSurface().IsPlane() && x >= box[0]-0.00001 && x <= box[3] + 0.00001 && y >= box[1] - 0.00001 && y <= box[4] + 0.00001 && z >= box[2] - 0.00001 && z <= box[5] + 0.00001)
                face = (Entity)swFace;
        }

        // Nothing is selected on this path, so a following mate sees only the earlier selection.
        if (face == null)
            return "ERROR: Fläche nicht gefunden";

        face.Select4(true, null);

        return "OK";
    }

    /// <summary>
    /// Among all faces of the component's first solid body, planar or not, picks the one whose
    /// bounding-box centre lies furthest along an axis. direction 1, 2 or 3 means x, y or z;
    /// maxormin &gt; 0 takes the largest centre and any other value the smallest. Example with
    /// direction 3 and maxormin 1: boxes spanning z 0..0.02 and 0.02..0.02 have centres 0.01 and
    /// 0.02, so the second face is chosen.
    /// </summary>
    public static string assembly_selectFaceExtreme(string component, int direction, int maxormin)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        Component2 swComp = (Component2)findSketchElementByAttribute(component);

        Object[] bodies = (object[])swComp.GetBodies3((int)swBodyType_e.swSolidBody, out _);
        Body2 swBody = (Body2)bodies[0];

        Object[] faces = (object[])swBody.GetFaces();

        // Each search sense has its own running extreme, and only the one matching maxormin is
        // ever updated.
        double currentExtreme = double.MaxValue;
        double currentMaxExtreme = double.MinValue;
        Entity face = null;

        foreach (Face2 swFace in faces)
        {
            double[] box = (double[])swFace.GetBox();

            // A direction other than 1, 2 or 3 leaves every centre at 0. The first face then wins
            // in either sense, because later ties fail the strict comparison.
            double extreme = 0;
            if (direction == 1) extreme = (box[0] + box[3]) / 2;
            if (direction == 2) extreme = (box[1] + box[4]) / 2;
            if (direction == 3) extreme = (box[2] + box[5]) / 2;

            if (maxormin > 0)
            {
                if (extreme > currentMaxExtreme)
                {
                    currentMaxExtreme = extreme;
                    face = (Entity)swFace;
                }
            }
            else
            {
                if (extreme < currentExtreme)
                {
                    currentExtreme = extreme;
                    face = (Entity)swFace;
                }
            }
        }

        // Only reached when the body has no faces, since any finite centre beats either starting
        // extreme.
        if (face == null)
            return "ERROR: Fläche nicht gefunden";

        face.Select4(true, null);

        return "OK";
    }

    /// <summary>
    /// Appends to the selection the first cylindrical face of the component's first solid body
    /// whose radius equals d / 2 within 0.0001 and whose bounding box, widened by 0.00001, holds
    /// (x, y, z). d is therefore a diameter. The method returns "OK" whether or not a face was
    /// found.
    /// </summary>
    public static string assembly_selectCylinderOnPosition(string component, double d, double x, double y, double z)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        Component2 swComp = (Component2)findSketchElementByAttribute(component);

        Object[] bodies = (object[])swComp.GetBodies3((int)swBodyType_e.swSolidBody, out _);
        Body2 swBody = (Body2)bodies[0];

        Object[] faces = (object[])swBody.GetFaces();

        foreach (Face2 swFace in faces)
        {
            Surface swSurface = (Surface)swFace.GetSurface();
            if (swSurface.IsCylinder())
            {
                double[] param = (double[])swSurface.CylinderParams;
                // CylinderParams holds a point on the axis at 0..2, the axis direction at 3..5 and
                // the radius at 6. Example: d = 0.01 matches radii between 0.0049 and 0.0051.
                double dZ = param[6];

                double[] box = (double[])swFace.GetBox();

                if (Math.Abs(dZ - d / 2) < 0.0001 && x >= box[0]-0.00001 && x <= box[3] + 0.00001 && y >= box[1] - 0.00001 && y <= box[4] + 0.00001 && z >= box[2] - 0.00001 && z <= box[5] + 0.00001)
                {
                    Entity face = (Entity)swFace;
                    face.Select4(true, null);
                    // Stops at the first match, so only one face is added to the selection.
                    break;
                }
            }
        }
        return "OK";
    }

    /// <summary>
    /// Looks for the cylinder of smallest radius whose axis runs along achse (1, 2 or 3 for x, y or
    /// z) and passes through the given point. The axis direction component on that axis must exceed
    /// 0.95 in absolute value, and the axis point must match the two other coordinates within
    /// 0.0001. The coordinate along the axis itself is not tested; with achse 1, for example, x
    /// does not matter. The match is appended to the selection.
    /// </summary>
    public static string assembly_selectSmallestCylinder(string component, double x, double y, double z, int achse)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        Component2 swComp = (Component2)findSketchElementByAttribute(component);

        Object[] bodies = (object[])swComp.GetBodies3((int)swBodyType_e.swSolidBody, out _);
        Body2 swBody = (Body2)bodies[0];

        Object[] faces = (object[])swBody.GetFaces();

        double currentSmallestD = double.MaxValue;
        Entity face = null;

        foreach (Face2 swFace in faces)
        {
            Surface swSurface = (Surface)swFace.GetSurface();
            if (swSurface.IsCylinder())
            {
                double[] param = (double[])swSurface.CylinderParams;
                // param[6] is the radius; the smallest one accepted so far is kept in
                // currentSmallestD.
                double d = param[6];
                double x1 = param[0];
                double y1 = param[1];
                double z1 = param[2];
                double x2 = param[3];
                double y2 = param[4];
                double z2 = param[5];

                // Example for achse 1: an axis through (0, 0.02, 0.03) with direction (1, 0, 0)
                // matches y = 0.02 and z = 0.03, while a direction of (0.9, 0.436, 0) fails the
                // 0.95 test. The strict < keeps the first of equal radii.
                if (achse == 1 && Math.Abs(x2) > 0.95 && d < currentSmallestD && Math.Abs(y1 - y) < 0.0001 && Math.Abs(z1 - z) < 0.0001)
                {
                    currentSmallestD = d;
                    face = (Entity)swFace;
                }
                if (achse == 2 && Math.Abs(y2) > 0.95 && d < currentSmallestD && Math.Abs(x1 - x) < 0.0001 && Math.Abs(z1 - z) < 0.0001)
                {
                    currentSmallestD = d;
                    face = (Entity)swFace;
                }
                if (achse == 3 && Math.Abs(z2) > 0.95 && d < currentSmallestD && Math.Abs(x1 - x) < 0.0001 && Math.Abs(y1 - y) < 0.0001)
                {
                    currentSmallestD = d;
                    face = (Entity)swFace;
                }
            }
        }

        if (face == null)
            return "ERROR: Zylinder nicht gefunden";

        face.Select4(true, null);

        return "OK";
    }

    /// <summary>
    /// Mates the entities currently selected as concentric or coincident, both anti-aligned; these
    /// are normally two faces or cylinders appended by the assembly_select... methods. Any other
    /// type adds no mate. The selection is cleared afterwards in every case, so the next mate
    /// starts from nothing, and "OK" is returned whatever AddMate5 reports.
    /// </summary>
    public static string assembly_addConstraint(string type)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        // The active document must be an assembly, or this cast throws.
        IAssemblyDoc swAssembly = (IAssemblyDoc)swModel;

        int errors = 0;

        if (type == "CONCENTRIC")
        {
            swAssembly.AddMate5((int)swMateType_e.swMateCONCENTRIC, (int)swMateAlign_e.swMateAlignANTI_ALIGNED, false, 0, 0, 0, 0, 0, 0, 0, 0, false, false, 0, out errors);

        }
        else if (type == "COINCIDENT")
        {
            swAssembly.AddMate5((int)swMateType_e.swMateCOINCIDENT, (int)swMateAlign_e.swMateAlignANTI_ALIGNED, false, 0, 0, 0, 0, 0, 0, 0, 0, false, false, 0, out errors);
        }

        swModel.ClearSelection2(true);

        return "OK";
    }

    /// <summary>
    /// Inserts a part file (type 1) or assembly file (type 2) into the active assembly at the
    /// origin and returns the new component's Base64 reference. For any other type, no extension is
    /// added and the file is opened as a part.
    /// </summary>
    public static string assembly_addPart(string path, int type)
    {
        string templateFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Normteile");

        // Only the file's own extension is dropped before the one for type is added.
        string finalpath = System.IO.Path.ChangeExtension(path, null);
        int swDocType = (int)swDocumentTypes_e.swDocPART;


        if (type == 1)
        {
            finalpath += ".sldprt";
            swDocType = (int)swDocumentTypes_e.swDocPART;
        }
        else if (type == 2)
        {
            finalpath += ".sldasm";
            swDocType = (int)swDocumentTypes_e.swDocASSEMBLY;
        }
        // Paths containing "DIN" are taken relative to the Normteile folder beside the executable.
        // Example: "DIN933" with type 1 becomes <base>\Normteile\DIN933.sldprt.
        if (path.Contains("DIN"))
            finalpath = templateFolder + "\\" + finalpath;

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        int errors = 0;
        int warnings = 0;
            // The file is opened silently before AddComponent5 and closed again afterwards, while
            // the component stays in the assembly. swModel was read before the open and is the
            // document the component is added to.
            ModelDoc2 swSubModel = (ModelDoc2)swApp.OpenDoc6(finalpath, swDocType, (int)swOpenDocOptions_e.swOpenDocOptions_Silent, "", ref errors, ref warnings);
        IAssemblyDoc swAssembly = (IAssemblyDoc)swModel;
        Component2 swComp;
        swComp = (Component2)swAssembly.AddComponent5(finalpath, (int)swAddComponentConfigOptions_e.swAddComponentConfigOptions_CurrentSelectedConfig, "", false, "", 0, 0, 0);

        // The assembly is still open, so the document count exceeds one and base_close closes only
        // this document, by its title.
        base_close(swSubModel.GetTitle());

        return addAttributeToFeatureElement(swComp);
    }

    /// <summary>
    /// Works like assembly_addPart, but the path keeps its own extension, the file is always opened
    /// as a part, and the component uses the part's existing configuration configName.
    /// </summary>
    public static string assembly_addNormteil(string path, string configName)
    {
        string templateFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Normteile");

        // Same DIN rule as assembly_addPart: "DIN912.SLDPRT" becomes
        // <base>\Normteile\DIN912.SLDPRT.
        if (path.Contains("DIN"))
            path = templateFolder + "\\" + path;
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        int errors = 0;
        int warnings = 0;
        ModelDoc2 swSubModel = (ModelDoc2)swApp.OpenDoc6(path,
                                    (int)swDocumentTypes_e.swDocPART,
                                    (int)swOpenDocOptions_e.swOpenDocOptions_Silent,
                                    "", ref errors, ref warnings);

        IAssemblyDoc swAssembly = (IAssemblyDoc)swModel;
        Component2 swComp;
        // Passing true together with configName makes the component use that named configuration.
        // The component is placed at the assembly origin.
        swComp = (Component2)swAssembly.AddComponent5(path,
                                        (int)swAddComponentConfigOptions_e.swAddComponentConfigOptions_CurrentSelectedConfig,
                                        "", true, configName, 0, 0, 0);

        base_close(swSubModel.GetTitle());

        return addAttributeToFeatureElement(swComp);

    }

    /// <summary>
    /// Sets the component's colour in its current configuration. The nine values start with red,
    /// green and blue, followed by lighting properties. Only the first three are set, and the
    /// remaining six stay 0. Colours are fractions from 0 to 1; for example, (1, 0, 0) is red.
    /// </summary>
    public static string assembly_changeColorOfPart(string component, double red, double green, double blue)
    {
        double[] rgb = new double[9];
        rgb[0] = red;
        rgb[1] = green;
        rgb[2] = blue;

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        Component2 swComp = (Component2)findSketchElementByAttribute(component);
        swComp.SetMaterialPropertyValues2(rgb, (int)swInConfigurationOpts_e.swThisConfiguration, null);
        return "OK";
    }

    /// <summary>
    /// Returns Base64 references of every component below the root of the active configuration,
    /// depth first and joined with ";". The root itself is left out.
    /// </summary>
    public static string assembly_getAllParts()
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        Configuration swConf = (Configuration)swModel.GetActiveConfiguration();
        Component2 rootComp = (Component2)swConf.GetRootComponent3(false);

        return TraverseComponent(rootComp, rootComp);
    }

    /// <summary>
    /// Walks the tree depth first, putting a component's own reference before its children's.
    /// Example: a root with children A (which has child A1) and B gives "A;A1;B", each letter
    /// standing for that component's reference.
    /// </summary>
    private static string TraverseComponent(Component2 swComp, Component2 rootComp)
    {
        string result = "";
        if (swComp != null && swComp != rootComp)
        {
            result = addAttributeToComponentElement(swComp);
        }

        object[] vChildComp = (object[])swComp.GetChildren();
        if (vChildComp != null)
        {

            foreach (Component2 swChildComp in vChildComp)
            {
                if (result == "")
                    result = TraverseComponent(swChildComp, rootComp);
                else
                    result = result + ";" + TraverseComponent(swChildComp, rootComp);
            }
        }
        return result;
    }


    /// <summary>
    /// Collects the strings ProcessComponent returns for each component at any depth, joins them
    /// with ";", and then rewrites the entries that contain "**". Such an entry is split on "**",
    /// and pieces 1, 2 and 3 are read as parent name, component name and value. For example,
    /// "s**P**C**v" gives parent "P", component "C" and value "v". The entry becomes the reference
    /// of a matching component followed by the value; every other entry is copied through
    /// unchanged.
    /// </summary>
    public static string assembly_getSpezialAttributeOnPart()
    {
        string componentlist = "";

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        IAssemblyDoc swAssembly = (IAssemblyDoc)swModel;
        // GetComponents(false) returns components at every level, not only the top level.
        Object[] comps = (object[])swAssembly.GetComponents(false);

        foreach (Component2 swComp in comps)
        {
            string result = ProcessComponent(swComp, "");
            if (result != "")
            {
                if (componentlist == "")
                    componentlist = result;
                else componentlist = componentlist + ";" + result;
            }
        }

        // An empty list still splits into one empty entry, which is copied through, so the result
        // is then the empty string.
        string[] compListArray = componentlist.Split(';');
        int j = 0;

        string finalresult = "";

        foreach(string elem in compListArray)
        {
            if (elem.Contains("**"))
            {
                // Names are matched with Contains, so "C" also matches "C2-1". When several
                // components match, the last one in comps decides the entry.
                string[] param = elem.Split(new[]{"**" }, StringSplitOptions.None);
                string compname = param[2];
                string parentname = param[1];
                string value = param[3];

                foreach (Component2 swComp in comps)
                {
                    if (swComp.Name2.Contains(compname) && swComp.GetParent() != null && swComp.GetParent().Name2.Contains(parentname))
                        compListArray[j] = addAttributeToComponentElement(swComp) + value;
                }




            }
            if (finalresult == "")
                finalresult = compListArray[j];
            else finalresult = finalresult + ";" + compListArray[j];
            // j follows the position of elem, so a rewritten entry is read back from compListArray
            // at the same index.
            j++;
        }

        return finalresult;

    }

    /// <summary>
    /// The first component whose name contains name and, when parent is given, whose parent's name
    /// contains parent: the same matching as in assembly_getSpezialAttributeOnPart.
    /// </summary>
    public static string assembly_getPartInAssembly(string name, string parent)
    {
        // An empty parent skips the parent test, so the first component whose name contains name
        // is returned. Top-level components have no parent and match only when parent is empty.
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        IAssemblyDoc swAssembly = (IAssemblyDoc)swModel;
        Object[] comps = (object[])swAssembly.GetComponents(false);

        foreach (Component2 swComp in comps)
        {
            if (swComp.Name2.Contains(name) && (parent == "" || (swComp.GetParent() != null && swComp.GetParent().Name2.Contains(parent))))
                return addAttributeToComponentElement(swComp);
        }
        return "ERROR: Bauteil nicht gefunden";
    }

    /// <summary>
    /// Appends the face given by its reference to the current selection.
    /// </summary>
    public static void assembly_selectFace(string part, string face)
    {
        Object swFace = findSketchElementByAttribute(face);
        ((Entity)swFace).Select(true);
    }

    /// <summary>
    /// Defines the attribute "at1" with four double parameters, each defaulting to 0.0, and
    /// registers it.
    /// </summary>
    public static void addSpezialAttribute(string name)
    {
        attrDef = (AttributeDef)swApp.DefineAttribute("at1");
        attrDef.AddParameter("at1_name", (int)swParamType_e.swParamTypeDouble, 0.0, 0);
        attrDef.AddParameter("at1_param1", (int)swParamType_e.swParamTypeDouble, 0.0, 0);
        attrDef.AddParameter("at1_param2", (int)swParamType_e.swParamTypeDouble, 0.0, 0);
        attrDef.AddParameter("at1_param3", (int)swParamType_e.swParamTypeDouble, 0.0, 0);
        attrDef.Register();
    }

    /// <summary>
    /// Called by every drawing command. When no sketch is open, it opens one through
    /// sketch_create(""), which places it on "Ebene Vorne".
    /// </summary>
    private static void checkSketchAktive()
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager sketchManager = swModel.SketchManager;
        if (sketchManager.ActiveSketch == null)
            sketch_create("");
    }

    /// <summary>
    /// All the addAttributeTo... overloads turn an object into a string the same way: its
    /// persistent reference in the active document, Base64-encoded so it can travel as text.
    /// findSketchElementByAttribute reverses this.
    /// </summary>
    private static string addAttributeToSketchElement(SketchSegment segment)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        byte[] bytes = (byte[])swModel.Extension.GetPersistReference3(segment);

        string base64 = Convert.ToBase64String(bytes);

        return base64;
    }

    private static string addAttributeToSketchElement(SketchSpline segment)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        byte[] bytes = (byte[])swModel.Extension.GetPersistReference3(segment);

        string base64 = Convert.ToBase64String(bytes);

        return base64;
    }

    private static string addAttributeToSketchElement(SketchPoint point)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        byte[] bytes = (byte[])swModel.Extension.GetPersistReference3(point);

        string base64 = Convert.ToBase64String(bytes);

        return base64;
    }

    private static string addAttributeToFeatureElement(Feature feature)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        byte[] bytes = (byte[])swModel.Extension.GetPersistReference3(feature);

        string base64 = Convert.ToBase64String(bytes);

        return base64;
    }

    private static string addAttributeToFeatureElement(Edge edge)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        byte[] bytes = (byte[])swModel.Extension.GetPersistReference3(edge);

        string base64 = Convert.ToBase64String(bytes);

        return base64;
    }

    private static string addAttributeToFeatureElement(Face2 face)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        byte[] bytes = (byte[])swModel.Extension.GetPersistReference3(face);

        string base64 = Convert.ToBase64String(bytes);

        return base64;
    }

    /// <summary>
    /// Encodes a component exactly as addAttributeToComponentElement does.
    /// </summary>
    private static string addAttributeToFeatureElement(Component2 component)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        byte[] bytes = (byte[])swModel.Extension.GetPersistReference3(component);

        string base64 = Convert.ToBase64String(bytes);

        return base64;
    }

    private static string addAttributeToComponentElement(Component2 component)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        byte[] bytes = (byte[])swModel.Extension.GetPersistReference3(component);

        string base64 = Convert.ToBase64String(bytes);

        return base64;
    }

    /// <summary>
    /// Turns a string from the addAttributeTo... methods back into the object. Double quotes are
    /// removed first, so a reference wrapped in quotes also resolves. The lookup uses the document
    /// that is active now. A string that is not valid Base64 makes Convert.FromBase64String throw a
    /// FormatException.
    /// </summary>
    private static object findSketchElementByAttribute(string base64string)
    {
        base64string = base64string.Replace("\"", "");
        byte[] bytes = Convert.FromBase64String(base64string);

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        int errorCode = 0;

        object newObject = swModel.Extension.GetObjectByPersistReference3(bytes, out errorCode);

        return newObject;
    }

    /// <summary>
    /// Creates a document from a template in the Vorlage folder next to the executable: "1" is a
    /// part, "2" an assembly, "3" a drawing, and any other value a part. Returns the new document's
    /// title, which is the name base_close expects.
    /// </summary>
    public static string base_createNew(string templatePath)
    {
        string templateFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Vorlage");
        if (templatePath == "1")
            templatePath = templateFolder + "\\Teil.PRTDOT";
        else if (templatePath == "2")
            templatePath = templateFolder + "\\Baugruppe.ASMDOT";
        else if (templatePath == "3")
            templatePath = templateFolder + "\\Zeichnung.DRWDOT";
        else templatePath = templateFolder + "\\Teil.PRTDOT";
       
        ModelDoc2 swModel = (ModelDoc2)swApp.NewDocument(templatePath, (int)swDwgPaperSizes_e.swDwgPaperAsize, 0, 0);
        string docName = swModel.GetTitle();
        return docName;
    }

    /// <summary>
    /// Closes the document with this title, unless only one document is open; in that case every
    /// document is closed and the title is not compared.
    /// </summary>
    public static void base_close(string docName)
    {
        int count = swApp.GetDocumentCount();
        if (count == 1)
            swApp.CloseAllDocuments(true);
        else swApp.CloseDoc(docName);
    }

    /// <summary>
    /// Saves the active document under path with its extension replaced by .sldprt for type 1 or
    /// .sldasm for type 2. Any other type saves with no extension. Example: "C:\work\bolt.txt" with
    /// type 1 saves "C:\work\bolt.sldprt".
    /// </summary>
    public static void base_save(string path, int type)
    {
        string finalpath = System.IO.Path.ChangeExtension(path, null);
        if (type == 1)
            finalpath += ".sldprt";
        else if (type == 2)
            finalpath += ".sldasm";
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        swModel.SaveAs3(finalpath, (int)swSaveAsVersion_e.swSaveAsCurrentVersion, (int)swSaveAsOptions_e.swSaveAsOptions_Silent);

    }

    /// <summary>
    /// Opens a part (type 1) or assembly (type 2) silently, makes it the active document and
    /// returns its title. The path is built as in base_save.
    /// </summary>
    public static string base_open(string path, int type)
    {
        string finalpath = System.IO.Path.ChangeExtension(path, null);
        if (type == 1)
            finalpath += ".sldprt";
        else if (type == 2)
            finalpath += ".sldasm";
        int swDocType = (int)swDocumentTypes_e.swDocPART;
        if (type == 1)
            swDocType = (int)swDocumentTypes_e.swDocPART;
        else if (type == 2)
            swDocType = (int)swDocumentTypes_e.swDocASSEMBLY;

        int errors = 0;
        int warnings = 0;
           ModelDoc2 swModel = (ModelDoc2)swApp.OpenDoc6(finalpath, swDocType, (int)swOpenDocOptions_e.swOpenDocOptions_Silent, "", ref errors, ref warnings);
        int windowId = 0;
        // The opened file has to become the active document because every other command reads
        // swApp.ActiveDoc.
        swApp.ActivateDoc2(finalpath, true, ref windowId);

        return swModel.GetTitle();
    }

    /// <summary>
    /// Shows the named configuration and rebuilds only if the switch succeeded. "OK" is returned in
    /// both cases.
    /// </summary>
    public static string base_changeConfig(string configName)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        bool check = swModel.ShowConfiguration2(configName);
        if (check) {
            swModel.ForceRebuild3(false);
            
        }

        return "OK";
    }

    /// <summary>
    /// Must run before any other command because it sets swApp. Creates the application object,
    /// turns off swInputDimValOnCreate so the AddDimension2 calls in the sketch commands do not
    /// stop for a value prompt, shows the window, and registers the attribute definition.
    /// </summary>
    public static void connectToSolidWorks()
    {
        swApp = new SldWorks();
        swApp.SetUserPreferenceToggle((int)swUserPreferenceToggle_e.swInputDimValOnCreate, false);
        swApp.Visible = true;
        addSpezialAttribute("");
    }

    
    
    /// <summary>
    /// Selects the plane or face given by the reference ebene, replacing the selection, and inserts
    /// a reference plane at distance offsetValue from it. Returns the new plane's reference.
    /// </summary>
    public static string part_createPlane(int createtype, string ebene, double offsetValue)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        FeatureManager fm = swModel.FeatureManager;

        ((Entity)findSketchElementByAttribute(ebene)).Select(false);

        Feature feature = (Feature)fm.InsertRefPlane((int)swRefPlaneReferenceConstraints_e.swRefPlaneReferenceConstraint_Distance, offsetValue, 0, 0, 0, 0);

        return addAttributeToFeatureElement(feature);
    }

    /// <summary>
    /// Lofts through the three newest features in the tree, which must be sketches;
    /// FeatureByPositionReverse(0) is the newest. That one is selected with mark 2 and the two
    /// before it with mark 1, appended. The loft reads mark 1 as profiles and mark 2 as a guide
    /// curve, so the order in which the three sketches were made decides their roles.
    /// </summary>
    public static string part_ExtrusionAusgeformt()
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        IFeature F = (IFeature)swModel.FeatureByPositionReverse(0);
        IFeature F2 = (IFeature)swModel.FeatureByPositionReverse(1);
        IFeature F3 = (IFeature)swModel.FeatureByPositionReverse(2);

        F.Select2(false, 2);
        F2.Select2(true, 1);
        F3.Select2(true, 1);

        Feature loftFeature = (Feature)swModel.FeatureManager.InsertProtrusionBlend2(false, false, false, 0, 0, 0, 0, 0, false, false, false, 0, 0, (short)swTangencyType_e.swTangencyNone, true, false, false, 0);
        return addAttributeToFeatureElement(loftFeature);
    }

    /// <summary>
    /// Uses the same selection as part_ExtrusionAusgeformt but removes material with a lofted cut.
    /// </summary>
    public static string part_CutAusgeformt()
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        IFeature F = (IFeature)swModel.FeatureByPositionReverse(0);
        IFeature F2 = (IFeature)swModel.FeatureByPositionReverse(1);
        IFeature F3 = (IFeature)swModel.FeatureByPositionReverse(2);

        F.Select2(false, 2);
        F2.Select2(true, 1);
        F3.Select2(true, 1);

        Feature cutFeature = (Feature)swModel.FeatureManager.InsertCutBlend(false, false, false, 0, 0, 0, false, 0, 0, 0, false, false);
        return addAttributeToFeatureElement(cutFeature);
    }

    /// <summary>
    /// Hides the selected reference geometry, such as a plane made by part_createPlane.
    /// </summary>
    public static string part_hideFeature(string feature)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        ((Feature)findSketchElementByAttribute(feature)).Select(false);
        swModel.BlankRefGeom();

        return "OK";
    }

    /// <summary>
    /// Extrudes the newest feature, which must be the sketch, as a single-direction blind boss of
    /// depth value. direction -1 reverses the extrusion; any other value keeps the default
    /// direction. A non-zero offset starts the extrusion at that distance from the sketch plane
    /// instead of on it.
    /// </summary>
    public static string part_extrude(double value, int direction, double offset)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        // Clearing first keeps leftover selections out of the new feature.
        swModel.ClearSelection2(true);

        IFeature sketchFeature = (IFeature)swModel.FeatureByPositionReverse(0);
        sketchFeature.Select(false);

        FeatureManager fm = swModel.FeatureManager;

        bool revert = false;
        if (direction == -1) revert = true;
       
        Feature featureExtrude;
        // End condition 0 is blind, with depth value in metres; for example, 0.01 extrudes 10 mm.
        if (offset == 0)
           featureExtrude = fm.FeatureExtrusion3(true, false, revert, 0, 0, value, 0, false, false, false, false, 0, 0, false, false, false, false, true, true, true, (int)swStartConditions_e.swStartSketchPlane, 0, false);
        else
            featureExtrude = fm.FeatureExtrusion3(true, false, revert, 0, 0, value, 0, false, false, false, false, 0, 0, false, false, false, false, true, true, true, (int)swStartConditions_e.swStartOffset, offset, false);

        return addAttributeToFeatureElement(featureExtrude);        

    }

    

    /// <summary>
    /// Cuts with the first region of the newest sketch. value -2 cuts through all in both
    /// directions; any other value makes a single-direction blind cut of depth value. For the blind
    /// cut, the reverse flag is !revert, the opposite of part_extrude, so direction -1 passes false
    /// and any other value passes true. A non-zero offset starts the cut at that distance from the
    /// sketch plane.
    /// </summary>
    public static string part_cut(double value, double offset, int direction)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        swModel.ClearSelection2(true);

        IFeature sketchFeature = (IFeature)swModel.FeatureByPositionReverse(0);
        Sketch swSketch = (Sketch)sketchFeature.GetSpecificFeature2();
        object[] Regions = (object[])swSketch.GetSketchRegions();
        // Only Regions[0] is selected, so other closed regions of the sketch are not cut. A sketch
        // without a region fails at this index.
        SketchRegion swRegion = (SketchRegion)Regions[0];
        
        swRegion.Select(false, 0);

        FeatureManager fm = swModel.FeatureManager;

        bool revert = false;
        if (direction == -1) revert = true;

        Feature featureCut;
        if (offset == 0)
        {
            // -2 marks a through-all cut, and value is not used as a depth then.
            if (value == -2)
                featureCut = fm.FeatureCut4(false,
                                        false,
                                        revert,
                                        (int)swEndConditions_e.swEndCondThroughAll,
                                        (int)swEndConditions_e.swEndCondThroughAll,
                                        0,
                                        0,
                                        false,
                                        false,
                                        false,
                                        false,
                                        0,
                                        0,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        (int)swStartConditions_e.swStartSketchPlane,
                                        0, false, false);
            else
                featureCut = fm.FeatureCut4(true,
                                        false, 
                                        !revert,
                                        (int)swEndConditions_e.swEndCondBlind,
                                        (int)swEndConditions_e.swEndCondBlind,
                                        value,
                                        0,
                                        false,
                                        false,
                                        false,
                                        false,
                                        0,
                                        0,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        (int)swStartConditions_e.swStartSketchPlane,
                                        0,
                                        false, false);
        }
        else
        {
            if (value == -2)
                featureCut = fm.FeatureCut4(false,
                                        false,
                                        revert,
                                        (int)swEndConditions_e.swEndCondThroughAll,
                                        (int)swEndConditions_e.swEndCondThroughAll,
                                        0,
                                        0,
                                        false,
                                        false,
                                        false,
                                        false,
                                        0,
                                        0,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        (int)swStartConditions_e.swStartOffset,
                                        offset,
                                        false, false);
            else
                featureCut = fm.FeatureCut4(true,
                                        false, 
                                        !revert,
                                        (int)swEndConditions_e.swEndCondBlind,
                                        (int)swEndConditions_e.swEndCondBlind,
                                        value,
                                        0,
                                        false,
                                        false,
                                        false,
                                        false,
                                        0,
                                        0,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        false,
                                        (int)swStartConditions_e.swStartOffset,
                                        offset,
                                        false, false);
        }
        
                                
                                


        return addAttributeToFeatureElement(featureCut);
    }

    /// <summary>
    /// Revolves the newest sketch a full turn (2π) as a boss and returns the feature's reference.
    /// Only the sketch is selected, so the axis must come from the sketch itself, such as the fixed
    /// construction line drawn by sketch_drawAchse.
    /// </summary>
    public static string part_revolve()
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        swModel.ClearSelection2(true);
        IFeature sketchFeature = (IFeature)swModel.FeatureByPositionReverse(0);
        sketchFeature.Select2(false, -1);

        FeatureManager fm = swModel.FeatureManager;

        Feature featureCut = fm.FeatureRevolve2(true, 
                                            true, 
                                            false, 
                                            false,
                                            false,
                                            false,
                                            (int)swEndConditions_e.swEndCondBlind,
                                            (int)swEndConditions_e.swEndCondBlind,
                                            2*Math.PI,
                                            0,
                                            false,
                                            false,
                                            0, 0,
                                            (int)swThinWallType_e.swThinWallOneDirection,
                                            0, 0, 
                                            true, true,
                                            true);


        return addAttributeToFeatureElement(featureCut);
    }

    /// <summary>
    /// Makes an axis from planes "Ebene Oben" and "Ebene Rechts" and patterns up to four features
    /// around it. number instances are spaced equally over a full turn; for example, number 6
    /// places instances 60 degrees apart. feature1 is required, and feature2 to feature4 are
    /// skipped when empty.
    /// </summary>
    public static string part_circularpattern(int number, string feature1, string feature2, string feature3, string feature4)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        swModel.ClearSelection2(true);

        swModel.Extension.SelectByID2("Ebene Oben", "PLANE", 0,0,0,false,0,null,0);
        swModel.Extension.SelectByID2("Ebene Rechts", "PLANE", 0, 0, 0, true, 0, null, 0);
        swModel.InsertAxis2(true);
        // The new axis is read back as the first selected object.
        Feature axis = (Feature)swModel.ISelectionManager.GetSelectedObject6(1,-1);
        // The axis carries mark 1 and the seed features mark 4, and the pattern reads them by
        // these marks.
        axis.Select2(false, 1);

        ((Feature)findSketchElementByAttribute(feature1)).Select2(true, 4);
        if(feature2 != "") ((Feature)findSketchElementByAttribute(feature2)).Select2(true, 4);
        if(feature3 != "") ((Feature)findSketchElementByAttribute(feature3)).Select2(true, 4);
        if(feature4 != "") ((Feature)findSketchElementByAttribute(feature4)).Select2(true, 4);

        FeatureManager fm = swModel.FeatureManager;

        Feature patternFeature = (Feature)fm.FeatureCircularPattern4(number, 2* Math.PI, false, "", false, true, false);

        return addAttributeToFeatureElement(patternFeature);
    }

    /// <summary>
    /// Puts a uniform fillet of radius, in metres, on the edge given by its reference.
    /// </summary>
    public static string part_createRadius(string edge, double radius)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        swModel.ClearSelection2(true);
        ((Entity)findSketchElementByAttribute(edge)).Select(false);

        FeatureManager fm = swModel.FeatureManager;

        Feature feature = (Feature)fm.FeatureFillet3((int)swFeatureFilletOptions_e.swFeatureFilletUniformRadius, radius, 0, 0, 0, 0, 0, null, null, null, null, null, null, null);

        return addAttributeToFeatureElement(feature);
    }

    /// <summary>
    /// Adds a cosmetic metric thread of length to one circular edge of the cylinder with diameter
    /// d. The faces of the first solid body are searched for a cylinder with radius d / 2 within
    /// 0.0001. On that cylinder, circular edges whose centre coordinate along achse (x, y or z,
    /// either case) lies within 0.0001 of position are selected. An unknown achse falls back to x.
    /// </summary>
    public static string part_createThread(double d, double length, string achse, double position)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        bool found = false;

        Object[] bodies = (object[])((PartDoc)swModel).GetBodies2((int)swBodyType_e.swSolidBody, false);
        Body2 swBody = (Body2)bodies[0];

        Object[] faces = (object[])swBody.GetFaces();

        foreach (Face2 swFace in faces)
        {
            Surface swSurface = (Surface)swFace.GetSurface();
            if (swSurface.IsCylinder())
            {
                double[] param = (double[])swSurface.CylinderParams;
                double dZ = param[6];

                if ( Math.Abs(dZ - d / 2) < 0.0001)
                {

                    Object[] edges = (object[])swFace.GetEdges();

                    foreach (Edge swEdge in edges)
                    {
                        Curve swCurve = (Curve)swEdge.GetCurve();

                        if (swCurve != null && swCurve.IsCircle())
                        {
                            double[] curveParam = (double[])swCurve.CircleParams;

                            int index = 0;
                            if (achse == "x" || achse == "X") index = 0;
                            else if (achse == "y" || achse == "Y") index = 1;
                            else if (achse == "z" || achse == "Z") index = 2;

                            // CircleParams starts with the circle centre. Example: achse "z" with
                            // position 0.02 accepts an edge centred at z = 0.02 and rejects one at
                            // z = 0. Each match replaces the selection, so the last matching edge
                            // of the face stays selected.
                            if ( curveParam[index] > position-0.0001 && curveParam[index] < position + 0.0001)
                            {
                                IEntity swEntity = (IEntity)swEdge;
                                swEntity.Select4(false, null);
                                found = true;
                            }
                        }
                    }
                        
                }
            }
            // The loop breaks only after every edge of the first matching face has been checked.
            // If no edge matches, the thread is inserted with whatever is selected at that point.
            if (found)
            {
                break;
            }
        }
       
        // The diameter in metres is turned into a whole millimetre number for the thread size. For
        // example, 0.008 gives 8, so the size is "M8". Convert.ToInt16 throws above 32767. The
        // thread itself takes the diameter in metres.
        int intdiameter = Convert.ToInt16(Math.Round(d * 1000));

        FeatureManager fm = swModel.FeatureManager;
        Feature feature = (Feature)fm.InsertCosmeticThread3((int)swCosmeticThreadStandard_e.swCosmeticThreadMetric, "Maschinengewinde", "M"+ intdiameter.ToString(), d, (short)swEndConditions_e.swEndCondBlind, length, "M"+ intdiameter.ToString());

        return addAttributeToFeatureElement(feature);
    }

    /// <summary>
    /// Places tapped DIN holes of size "M" plus diameter (6 gives "M6") at every point of the
    /// newest sketch except its origin point. The face used is the planar face of the first solid
    /// body nearest to the first such point, and the same face serves every hole. Returns "OK"
    /// rather than references to the new features.
    /// </summary>
    public static string part_createThreadHole(int diameter, double tiefe)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        FeatureManager fm = swModel.FeatureManager;

        int type = (int)swWzdGeneralHoleTypes_e.swWzdTap;
        int fastenertype = (int)swWzdThreadHoleTypes_e.swWzdTapped;
        int standarttype = (int)swWzdFastenerStandards_e.swWzdThreadHoleDIN;
        string size = "M" + diameter.ToString();
        short enddisctype = (short)swEndConditions_e.swEndCondBlind;
        double depth = 0.03;
        string customholesize = "";

        // The newest feature must be the sketch that holds the hole points.
        IFeature feature = (IFeature)swModel.FeatureByPositionReverse(0);
        Sketch swSketch = (Sketch)feature.GetSpecificFeature2();
        object[] vSketchPts = (object[])swSketch.GetSketchPoints2();
        // Sketch points are in sketch coordinates. The inverse of the model-to-sketch transform
        // carries them into model space, where the faces are measured.
        MathTransform swTransform = (MathTransform)swSketch.ModelToSketchTransform.Inverse();
        MathUtility swMathUtil = (MathUtility)swApp.GetMathUtility();
        SelectData swSelData = (SelectData)swModel.SelectionManager.CreateSelectData();
        bool first = true;
        Face2 firstFace = null;

        foreach (SketchPoint swSketchPoint in vSketchPts)
        {
            double[] point = new double[3];
            point[0] = swSketchPoint.X;
            point[1] = swSketchPoint.Y;
            point[2] = swSketchPoint.Z;

            // Skips the point at the sketch origin, which sketch_create adds and fixes in every
            // sketch. Any other point placed exactly there is skipped as well.
            if (!(swSketchPoint.X == 0 && swSketchPoint.Y == 0 && swSketchPoint.Z == 0))
            {
                MathPoint point3 = (MathPoint)swMathUtil.CreatePoint(point);
                point3 = (MathPoint)point3.MultiplyTransform(swTransform);
                double[] wpoint = (double[])point3.ArrayData;
                double x = wpoint[0];
                double y = wpoint[1];
                double z = wpoint[2];

                // The nearest face is searched only once, for the first point.
                if (first)
                {
                    first = false;

                    PartDoc swPart = (PartDoc)swModel;
                    Object[] bodies = (object[])swPart.GetBodies2((int)swBodyType_e.swSolidBody, true);
                    Body2 swBody = (Body2)bodies[0];

                    double currentDistance = double.MaxValue;
                    Object[] faces = (object[])swBody.GetFaces();
                    foreach (Face2 face in faces)
                    {
                        Surface surface = (Surface)face.GetSurface();
                        if (surface.IsPlane())
                        {
                            // The distance is measured to the face's surface, which for a plane
                            // extends past the face's edges, not to the bounded face as in
                            // part_searchFaceOnPoint. Example: a point 0.002 above the plane of a
                            // face is at distance 0.002 even if it lies outside that face's
                            // outline.
                            double[] closestPoint = (double[])surface.GetClosestPointOn(x, y, z);
                            double dx = closestPoint[0] - x;
                            double dy = closestPoint[1] - y;
                            double dz = closestPoint[2] - z;

                            double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                            if (distance < currentDistance)
                            {
                                currentDistance = distance;
                                firstFace = face;
                            }
                        }
                    }
                }

                // firstFace stays null only when the body has no planar face; then no hole is made
                // for any point.
                if (firstFace == null)
                    continue;

                // As in part_createHole, each hole is placed at its own sketch point.
                swSelData.X = x;
                swSelData.Y = y;
                swSelData.Z = z;

                ((Entity)firstFace).Select4(false, swSelData);

                fm.HoleWizard5(type,
                            fastenertype,
                            standarttype,
                            size,
                            enddisctype,
                            -1,
                            tiefe,
                            -1,
                            depth,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            customholesize,
                            false,
                            false,
                            false,
                            false,
                            false,
                            false);
            }


        }
        
        return "OK";
    }
    /// <summary>
    /// Works like part_createThreadHole but makes plain holes sized from diameter with one decimal
    /// place. Returns the references of all new hole features, joined with ";" in the order of the
    /// sketch points.
    /// </summary>
    public static string part_createHole(double diameter, double tiefe)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        FeatureManager fm = swModel.FeatureManager;

        int type = (int)swWzdGeneralHoleTypes_e.swWzdHole;
        int fastenertype = (int)swWzdPlainHoleTypes_e.swWzdCounterBore;
        int standarttype = (int)swWzdFastenerStandards_e.swWzdPlainHoleANSIINCH;
        // diameter is rounded to tenths and written with one decimal: 6.6 gives 66 and "Ø6.6", and
        // 8 gives 80 and "Ø8.0". Convert.ToInt16 throws once the rounded tenths pass 32767, that
        // is, for diameters above about 3276.7.
        int intdiameter = Convert.ToInt16(Math.Round(diameter * 10));
        string size = "Ø"+ (intdiameter / 10).ToString() +"." + (intdiameter % 10).ToString();
        short enddisctype = (short)swEndConditions_e.swEndCondBlind;
        string customholesize = "";

        IFeature feature = (IFeature)swModel.FeatureByPositionReverse(0);
        Sketch swSketch = (Sketch)feature.GetSpecificFeature2();
        object[] vSketchPts = (object[])swSketch.GetSketchPoints2();
        MathTransform swTransform = (MathTransform)swSketch.ModelToSketchTransform.Inverse();
        MathUtility swMathUtil = (MathUtility)swApp.GetMathUtility();
        SelectData swSelData = (SelectData)swModel.SelectionManager.CreateSelectData();
        bool first = true;
        Face2 firstFace = null;
        string result = "";
        foreach (SketchPoint swSketchPoint in vSketchPts)
        {
            double[] point = new double[3];
            point[0] = swSketchPoint.X;
            point[1] = swSketchPoint.Y;
            point[2] = swSketchPoint.Z;

            if (!(swSketchPoint.X == 0 && swSketchPoint.Y == 0 && swSketchPoint.Z == 0))
            {
                MathPoint point3 = (MathPoint)swMathUtil.CreatePoint(point);
                point3 = (MathPoint)point3.MultiplyTransform(swTransform);
                double[] wpoint = (double[])point3.ArrayData;
                double x = wpoint[0];
                double y = wpoint[1];
                double z = wpoint[2];

                if (first)
                {
                    first = false;

                    PartDoc swPart = (PartDoc)swModel;
                    Object[] bodies = (object[])swPart.GetBodies2((int)swBodyType_e.swSolidBody, true);
                    Body2 swBody = (Body2)bodies[0];

                    double currentDistance = double.MaxValue;
                    Object[] faces = (object[])swBody.GetFaces();
                    foreach (Face2 face in faces)
                    {
                        Surface surface = (Surface)face.GetSurface();
                        if (surface.IsPlane())
                        {
                            double[] closestPoint = (double[])surface.GetClosestPointOn(x, y, z);
                            double dx = closestPoint[0] - x;
                            double dy = closestPoint[1] - y;
                            double dz = closestPoint[2] - z;

                            double distance = Math.Sqrt(dx*dx + dy*dy + dz*dz);
                            if ( distance < currentDistance)
                            {
                                currentDistance = distance;
                                firstFace = face;
                            }
                        }
                    }
                }

                if (firstFace == null)
                    continue;

                swSelData.X = x;
                swSelData.Y = y;
                swSelData.Z = z;

                ((Entity)firstFace).Select4(false, swSelData);

                Feature newFeature = (Feature)fm.HoleWizard5(type,
                            fastenertype,
                            standarttype,
                            size,
                            enddisctype,
                            -1,
                            tiefe,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            -1,
                            customholesize,
                            false,
                            false,
                            false,
                            false,
                            false,
                            false);

                if (result != "")
                    result += ";" + addAttributeToFeatureElement(newFeature);
                else result = addAttributeToFeatureElement(newFeature);
            }
            

        }

        return result;
    }

    /// <summary>
    /// Returns the references of all faces of the feature joined with ";", or "" when the feature
    /// has no faces.
    /// </summary>
    public static string part_getFacesOfFeature(string feature)
    {
        Feature swFeature = (Feature)findSketchElementByAttribute(feature);
        Object[] faces = (object[])swFeature.GetFaces();

        string result = "";

        if (faces != null)
        {
            foreach (object swFace in faces)
            {
                Face2 swFace2 = (Face2)swFace;
                if (result != "")
                    result += ";" + addAttributeToFeatureElement(swFace2);
                else result = addAttributeToFeatureElement(swFace2);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the reference of the planar face nearest to the point in the first solid body of the
    /// active part, measured to the bounded face with Face2.GetClosestPointOn. On equal distances,
    /// the first face in GetFaces order is kept.
    /// </summary>
    public static string part_searchFaceOnPoint(double absX, double absY, double absZ)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        PartDoc swPart = (PartDoc)swModel;
        Object[] bodies = (object[])swPart.GetBodies2((int)swBodyType_e.swSolidBody, true);
        Body2 swBody = (Body2)bodies[0];

        double currentDistance = double.MaxValue;
        Object[] faces = (object[])swBody.GetFaces();
        Face2 firstFace = null;
        foreach (Face2 face in faces)
        {
            Surface surface = (Surface)face.GetSurface();
            if (surface.IsPlane())
            {
                double[] closestPoint = (double[])face.GetClosestPointOn(absX, absY, absZ);
                double dx = closestPoint[0] - absX;
                double dy = closestPoint[1] - absY;
                double dz = closestPoint[2] - absZ;

                double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                if (distance < currentDistance)
                {
                    currentDistance = distance;
                    firstFace = face;
                }
            }
        }

        return addAttributeToFeatureElement(firstFace);
    }

    /// <summary>
    /// Uses the same test as assembly_selectCylinderOnPosition, but in the active part, and returns
    /// the face's reference. "OK" comes back when no face matches, so a caller tells the two cases
    /// apart by that string.
    /// </summary>
    public static string part_searchCylinderOnPosition(double d, double x, double y, double z)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        PartDoc swPart = (PartDoc)swModel;
        Object[] bodies = (object[])swPart.GetBodies2((int)swBodyType_e.swSolidBody, true);
        Body2 swBody = (Body2)bodies[0];

        Object[] faces = (object[])swBody.GetFaces();

        foreach (Face2 swFace in faces)
        {
            Surface swSurface = (Surface)swFace.GetSurface();
            if (swSurface.IsCylinder())
            {
                double[] param = (double[])swSurface.CylinderParams;
                double dZ = param[6];

                double[] box = (double[])swFace.GetBox();

                if (Math.Abs(dZ - d / 2) < 0.0001 && x >= box[0]-0.00001 && x <= box[3] + 0.00001 && y >= box[1] - 0.00001 && y <= box[4] + 0.00001 && z >= box[2] - 0.00001 && z <= box[5] + 0.00001)
                {
                    return addAttributeToFeatureElement(swFace);
                }
            }
        }
        return "OK";
    }

    /// <summary>
    /// Finds an edge of the feature's faces that passes through (x, y, z) within 0.0005, appends it
    /// to the selection and returns its reference, or "" when none does. Only edges whose curve
    /// identity is 3001 are tested, and each is treated as the straight segment between its start
    /// and end vertices.
    /// </summary>
    public static string part_searchEdgeOnPoint(string feature, double x, double y, double z)
    {
        object[] faces = (object[])((Feature)findSketchElementByAttribute(feature)).GetFaces();
        double tolerance = 0.0005; // tolerance für die Berechnungen

        double[] point = new double[] { x, y, z };

        foreach (Face2 face in faces)
        {
            Object[] edges = (object[])face.GetEdges();

            foreach (Edge edge in edges)
            {
                Curve curve = (Curve)edge.GetCurve();
                int identity = curve.Identity();
                if (identity == 3001)
                {
                    Vertex swVertexStart = (Vertex)edge.GetStartVertex();
                    Vertex swVertexEnd = (Vertex)edge.GetEndVertex();
                    double[] swVertexStartPoint = (double[])swVertexStart.GetPoint();
                    double[] swVertexEndPoint = (double[])swVertexEnd.GetPoint();
                    double[] curveVector = new double[] { swVertexEndPoint[0]- swVertexStartPoint[0], swVertexEndPoint[1] - swVertexStartPoint[1], swVertexEndPoint[2] - swVertexStartPoint[2] };
                    double[] pointVector = new double[] { point[0] - swVertexStartPoint[0], point[1] - swVertexStartPoint[1], point[2] - swVertexStartPoint[2] };
                    double[] crossProduct = new double[] { pointVector[1] * curveVector[2] - pointVector[2] * curveVector[1], pointVector[2] * curveVector[0] - pointVector[0] * curveVector[2], pointVector[0] * curveVector[1] - pointVector[1] * curveVector[0] };
                    double crossProductNorm = Math.Sqrt(crossProduct[0] * crossProduct[0] + crossProduct[1] * crossProduct[1] + crossProduct[2] * crossProduct[2]);
                    double curveVectorNorm = Math.Sqrt(curveVector[0] * curveVector[0] + curveVector[1] * curveVector[1] + curveVector[2] * curveVector[2]);
                    // The cross product's length divided by the edge length is the point's
                    // distance from the edge's infinite line. Example: edge (0,0,0)-(0.1,0,0) and
                    // point (0.05, 0.0002, 0) give cross (0, 0, -0.00002) and distance 0.00002 /
                    // 0.1 = 0.0002, which is below the tolerance.
                    double distance = crossProductNorm / curveVectorNorm;

                    if (distance < tolerance)
                    {
                        double dotProduct = pointVector[0] * curveVector[0] + pointVector[1] * curveVector[1] + pointVector[2] * curveVector[2];
                        // The dot product keeps the point within the segment's extent: it must lie
                        // between 0 and the squared edge length, widened by the tolerance. In the
                        // example above it is 0.005, inside (-0.0005, 0.0105).
                        if (dotProduct > -tolerance && dotProduct < curveVectorNorm * curveVectorNorm + tolerance)
                        {
                            // Kante gefunden, die der Punkt berührt
                            ((Entity)edge).Select(true);
                            return addAttributeToFeatureElement(edge);
                        }
                    }
                }                
            }
        }
        return "";
    }
    /// <summary>
    /// Sets the dimension named dimName in system units (metres for lengths), in the active
    /// configuration only.
    /// </summary>
    public static void part_changeDimension(string dimName, double value)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        Dimension swDim = (Dimension)swModel.Parameter(dimName);
        swDim.SetSystemValue3(value, (int)swSetValueInConfiguration_e.swSetValue_InThisConfiguration, null);
    }

    /// <summary>
    /// Changes the radius of the fillet feature named featureName. value is in millimetres and is
    /// divided by 1000, so 5 becomes 0.005 m. The definition is opened with AccessSelections before
    /// it is changed, and ModifyDefinition is applied before ReleaseSelectionAccess.
    /// </summary>
    public static void part_changeRadius(string featureName, double value)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        PartDoc swPart;
        Feature swFeature;
        ISimpleFilletFeatureData2 swFilletData;
        bool bRet;
        swPart = (PartDoc)swModel;
        swFeature = (Feature)swPart.FeatureByName(featureName);
        swFilletData = swFeature.GetDefinition() as ISimpleFilletFeatureData2;

        bRet = swFilletData.AccessSelections(swModel, null);
        bRet = swFilletData.SetRadius(swFeature, value/1000);

        bRet = swFeature.ModifyDefinition(swFilletData, swModel, null);
        swFilletData.ReleaseSelectionAccess();
    }
    

    

    /// <summary>
    /// Adds a configuration linked to its parent when none with that name exists, then shows the
    /// configuration in either case. Returns "1" when it was added and "0" when it already existed.
    /// </summary>
    public static string part_addNewConfiguration(string configName)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        ConfigurationManager configMgr = swModel.ConfigurationManager;
        
        Configuration swConfig = (Configuration)swModel.GetConfigurationByName(configName);

        string back = "0";
        if (swConfig == null)
        {
            configMgr.AddConfiguration2(configName, "", "", (int)swConfigurationOptions2_e.swConfigOption_LinkToParent, "", "", false);
            back = "1";
        }

        swModel.ShowConfiguration2(configName);

        return back;
    }

    public static string part_changeConfiguration(string configName)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        swModel.ShowConfiguration2(configName);

        return "OK";
        
    }

    /// <summary>
    /// Makes sure the Simulation add-in is loaded. When no add-in object is found under
    /// "SldWorks.Simulation", cosworks.dll is loaded from the Simulation folder under the
    /// executable path, and load results 0 and 1 are treated as success.
    /// </summary>
    private static void sim_loadSimulationAddIn()
    {
        object o = swApp.GetAddInObject("SldWorks.Simulation");
        if (o == null)
        {
            string executablePath = swApp.GetExecutablePath();
            string myFullPath = executablePath + "\\Simulation\\cosworks.dll";

            int loadResult = swApp.LoadAddIn(myFullPath);
            if (loadResult == 0 || loadResult == 1)
            {
                o = swApp.GetAddInObject("SldWorks.Simulation");
            }
        }
    }

    /// <summary>
    /// Meshes and runs the first study of the active simulation document and returns the largest
    /// stress value on the faces of the named feature. Returns -1 when the results call reports an
    /// error or returns nothing.
    /// </summary>
    public static float sim_readStress(string featureName)
    {
        sim_loadSimulationAddIn();
        dynamic o = null;
        dynamic cosmosWorks = null;

        // The add-in's ProgID ends with the first two characters of the revision string, read as a
        // number, minus 15. For example, a revision starting with "31" gives
        // "SldWorks.Simulation.16".
        int rev = Convert.ToInt32(swApp.RevisionNumber().Substring(0, 2));
        int v = rev - 15;
        var progID = String.Format("SldWorks.Simulation.{0}", v);
        

        o = swApp.GetAddInObject(progID);

        if (o != null)
        {
            cosmosWorks = o.CosmosWorks;
        }

        // If the add-in object was not found, cosmosWorks stays null and this dynamic member access
        // throws at runtime.
        CWModelDoc swSimulationDoc = cosmosWorks.ActiveDoc;

        // Index 0 makes the first study active, so the simulation document needs at least one
        // study.
        swSimulationDoc.StudyManager.ActiveStudy = 0;
        CWStudy swStudy = swSimulationDoc.StudyManager.GetStudy(0);
        CWMesh swMesh = swStudy.Mesh;

        // The mesh is rebuilt at high quality before each analysis, using the default element size
        // and tolerance in millimetres.
        swMesh.Quality = (int)swsMeshQuality_e.swsMeshQualityHigh;

        double elemSize = 0.0;
        double tolerance = 0.0;
        swMesh.GetDefaultElementSizeAndTolerance((int)swsLinearUnit_e.swsLinearUnitMillimeters, ref elemSize, ref tolerance);

        swStudy.CreateMesh((int)swsLinearUnit_e.swsLinearUnitMillimeters, elemSize, tolerance);


        swStudy.RunAnalysis();

        CWResults swResult = swStudy.Results;

        // The feature is looked up by name in the active part, which must be the model the study
        // was run on.
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        PartDoc swPart = (PartDoc)swModel;
        Feature swFeature = (Feature)swPart.FeatureByName(featureName);
        object[] faces = (object[])swFeature.GetFaces();

        int stressComponent = 9;
        int units = 3;
        int error = 0;

        // stressComponent and units choose what GetStressForEntities3 reports, and faces limits
        // the results to the feature's faces.
        object[] stresses = (object[])swResult.GetStressForEntities3(true, stressComponent, 1, null, faces, units, 0, 0, false, ref error);

        if (error == 0 && stresses != null)
        {
            float maxStress = 0;

            // The results are read in pairs, and only the odd positions (1, 3, 5, ...) are
            // compared. The maximum starts at 0, so if every value is negative, the method returns
            // 0.
            for (int k = 1; k < stresses.Length; k += 2)
            {
                float val = (float)stresses[k];

                if (val > maxStress)
                    maxStress = val;
            }

            return maxStress;
        }
        else return -1;
    }

    /// <summary>
    /// Opens a new sketch, closing any open sketch first. The plane comes from ebene: "" means
    /// "Ebene Vorne", a string longer than 25 characters is a reference, and anything else is a
    /// plane name. The sketch is set to add entities directly without display, and a fixed point is
    /// put at the origin and kept in sketch_origin.
    /// </summary>
    public static void sketch_create(string ebene)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager sketchManager = swModel.SketchManager;
        // InsertSketch toggles: it closes an open sketch, and on a selected plane it opens a new
        // one.
        if (sketchManager.ActiveSketch != null)
            sketchManager.InsertSketch(true);
        if (ebene == "")
            swModel.Extension.SelectByID2("Ebene Vorne", "PLANE", 0, 0, 0, false, 0, null, 0);
        else if ( ebene.Length > 25)
        {
            ((Entity)findSketchElementByAttribute(ebene)).Select(false);
        }
        else swModel.Extension.SelectByID2(ebene, "PLANE", 0, 0, 0, false, 0, null, 0);
        sketchManager.InsertSketch(true);
        // AddToDB puts entities straight into the sketch so they are not snapped to nearby
        // geometry. sketch_close switches both settings back.
        sketchManager.AddToDB = true;
        sketchManager.DisplayWhenAdded = false;
        sketch_origin = sketchManager.CreatePoint(0, 0, 0);
        sketch_origin.Select(false);
        // This fixed origin point is the one part_createHole and part_createThreadHole skip.
        swModel.SketchAddConstraints("sgFIXED");
    }

    /// <summary>
    /// The settings are restored before the sketch is closed. InsertSketch(true) on the open sketch
    /// closes it, leaving it as the newest feature for the feature commands.
    /// </summary>
    public static void sketch_close()
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager sketchManager = swModel.SketchManager;

        sketchManager.AddToDB = false;
        sketchManager.DisplayWhenAdded = true;
        sketchManager.InsertSketch(true);
    }

    /// <summary>
    /// Returns the reference of the origin point from the latest sketch_create. Before any sketch
    /// exists, null is passed to the encoder.
    /// </summary>
    public static string sketch_getOrigin()
    {
        return addAttributeToSketchElement(sketch_origin);
    }

    /// <summary>
    /// Returns the references of all selected objects joined with a space rather than ";". Each
    /// selected object is cast to SketchSegment, so the selection must hold only sketch segments.
    /// </summary>
    public static string sketch_getSelectedLine()
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SelectionMgr swSelMgr = (SelectionMgr)swModel.SelectionManager;
        int numSel = swSelMgr.GetSelectedObjectCount2(-1);

        string result = "";
        for (int i = 1; i <= numSel; i++)
        {
            SketchSegment swSketchSegment = (SketchSegment)swSelMgr.GetSelectedObject6(i, -1);
            if (i == 1)
                result += addAttributeToSketchElement(swSketchSegment);
            else result = result + " " + addAttributeToSketchElement(swSketchSegment);
        }
        return result;
    }

   

    /// <summary>
    /// Coordinates are in the sketch plane, in metres, and z is always 0.
    /// </summary>
    public static string sketch_drawPoint(double x, double y)
    {
         checkSketchAktive();

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager sketchManager = swModel.SketchManager;
        SketchPoint skPt = sketchManager.CreatePoint(x, y, 0);

        return addAttributeToSketchElement(skPt);
    }

    public static string sketch_drawLine(double start_x, double start_y, double end_x, double end_y)
    {
        checkSketchAktive();

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager sketchManager = swModel.SketchManager;
        SketchSegment skSegment = sketchManager.CreateLine(start_x, start_y, 0, end_x, end_y, 0);

        // Only exact equality counts, so an almost vertical line, such as x from 0 to 1e-12, gets
        // no relation. A zero-length line meets both tests and gets both relations.
        if (start_x == end_x)
        {
            skSegment.Select(false);
            swModel.SketchAddConstraints("sgVERTICAL");
        }
        if (start_y == end_y)
        {
            skSegment.Select(false);
            swModel.SketchAddConstraints("sgHORIZONTAL");
        }

        return addAttributeToSketchElement(skSegment);
    }

    /// <summary>
    /// curvepoints lists x, y and z of each spline point in order, each number preceded by "p" and
    /// written with a dot. Example: "p0p0p0p0.1p0.05p0" gives points (0, 0, 0) and (0.1, 0.05, 0).
    /// Empty pieces, such as the one before the first "p", are skipped. Both end points are then
    /// fixed.
    /// </summary>
    public static string sketch_drawSpline(string curvepoints)
    {
        checkSketchAktive();

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager sketchManager = swModel.SketchManager;
        string[] points = curvepoints.Split(new[] { 'p' });
        List<double> pointInt = new List<double>();
        foreach (var point in points)
        {
            if(point != "")
                pointInt.Add(double.Parse(point, System.Globalization.CultureInfo.InvariantCulture));
        }


        // CreateSpline takes the flat list of coordinates, three per point.
        var splineSegment = (SketchSpline)sketchManager.CreateSpline(pointInt.ToArray());


        object[] points2 = (object[])splineSegment.GetPoints2();
        SketchPoint firstPoint = (SketchPoint)points2[0];
        SketchPoint lastPoint = (SketchPoint)points2[points2.Length - 1];

        // Each Select2(false) replaces the selection, so each sgFIXED applies to a single end
        // point.
        lastPoint.Select2(false, 0);
        swModel.SketchAddConstraints("sgFIXED");

        firstPoint.Select2(false, 0);
        swModel.SketchAddConstraints("sgFIXED");

        return addAttributeToSketchElement(splineSegment);

    }

    /// <summary>
    /// x, y and r are parsed with the invariant culture, so they must use a dot as the decimal
    /// separator.
    /// </summary>
    public static string sketch_drawCircle(string x, string y, string r)
    {
        checkSketchAktive();

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager sketchManager = swModel.SketchManager;
        SketchSegment skCircle = sketchManager.CreateCircleByRadius(double.Parse(x, System.Globalization.CultureInfo.InvariantCulture), double.Parse(y, System.Globalization.CultureInfo.InvariantCulture), 0, double.Parse(r, System.Globalization.CultureInfo.InvariantCulture));

        return addAttributeToSketchElement(skCircle);
    }

    /// <summary>
    /// Draws an arc around (x, y) from startangle to endangle, given in degrees, and fixes its
    /// centre. Example: centre (0, 0), r 0.01 and angles 0 and 90 give start (0.01, 0) and end
    /// (about 0, 0.01).
    /// </summary>
    public static string sketch_drawArc(string x, string y, string r, string startangle, string endangle)
    {
        checkSketchAktive();

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager sketchManager = swModel.SketchManager;

        double xd = double.Parse(x, System.Globalization.CultureInfo.InvariantCulture) ;
        double yd = double.Parse(y, System.Globalization.CultureInfo.InvariantCulture);
        double rd = double.Parse(r, System.Globalization.CultureInfo.InvariantCulture);

        double xStart = xd + rd * Math.Cos(double.Parse(startangle, System.Globalization.CultureInfo.InvariantCulture) / 180 * Math.PI);
        double yStart = yd + rd * Math.Sin(double.Parse(startangle, System.Globalization.CultureInfo.InvariantCulture) / 180 * Math.PI);

        double xEnd = xd + rd * Math.Cos(double.Parse(endangle, System.Globalization.CultureInfo.InvariantCulture) / 180 * Math.PI);
        double yEnd = yd + rd * Math.Sin(double.Parse(endangle, System.Globalization.CultureInfo.InvariantCulture) / 180 * Math.PI);

        // Direction 1 runs counter-clockwise from start to end, so angles 0 to 90 make a quarter
        // arc, not three quarters.
        SketchSegment skArc = sketchManager.CreateArc(xd, yd, 0, xStart, yStart, 0, xEnd, yEnd, 0, 1);

        SketchArc skA = (SketchArc)skArc;
        SketchPoint centerPoint = (SketchPoint)skA.GetCenterPoint2();

        // Clearing before and after keeps the fixed relation on the centre point alone and leaves
        // nothing selected for the next command.
        swModel.ClearSelection2(true);

        centerPoint.Select4(false, null);
        
        swModel.SketchAddConstraints("sgFIXED");
        swModel.ClearSelection2(true);

        return addAttributeToSketchElement(skArc);
    }

    /// <summary>
    /// Rounds the corner between two sketch entities with radius and keeps the trimmed geometry. It
    /// does the same as sketch_createFillet but takes a numeric radius.
    /// </summary>
    public static void sketch_drawRadius(double radius, string line1_string, string line2_string)
    {
        checkSketchAktive();

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager swSketchMgr = swModel.SketchManager;

        Entity myEnt1 = (Entity)findSketchElementByAttribute(line1_string);
        Entity myEnt2 = (Entity)findSketchElementByAttribute(line2_string);

        myEnt1.Select(false);
        myEnt2.Select(true);
        swSketchMgr.CreateFillet(radius, (int)swFilletOptions_e.swFilletOptionsKeepTrim);
    }

    /// <summary>
    /// Selects up to three sketch entities by reference, the first replacing the selection and the
    /// others appended, then adds the relation "sg" + type; for example, type "FIXED" adds
    /// "sgFIXED". Objects that are neither segments nor points are not selected, and elem2 and
    /// elem3 are skipped when empty.
    /// </summary>
    public static void sketch_addConstraint(string type, string elem1, string elem2, string elem3)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        switch (findSketchElementByAttribute(elem1))
        {
            case SketchSegment seg1:
                seg1.Select(false);
                break;
            case SketchPoint point1:
                point1.Select(false);
                break;
        }

        if (elem2 != "")
        {
            switch (findSketchElementByAttribute(elem2))
            {
                case SketchSegment seg2:
                    seg2.Select(true);
                    break;
                case SketchPoint point2:
                    point2.Select(true);
                    break;
            }
        }

        if (elem3 != "")
        {
            switch (findSketchElementByAttribute(elem3))
            {
                case SketchSegment seg3:
                    seg3.Select(true);
                    break;
                case SketchPoint point3:
                    point3.Select(true);
                    break;
            }
        }

        swModel.SketchAddConstraints("sg" + type);
    }

    /// <summary>
    /// Selects one or two entities and adds a dimension whose text is placed at (0.05, 0.03). value
    /// is parsed invariantly and set in system units, metres for lengths. No prompt appears because
    /// connectToSolidWorks turned off input on creation.
    /// </summary>
    public static void sketch_addDimension(string value, string elem1, string elem2)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        switch (findSketchElementByAttribute(elem1))
        {
            case SketchSegment seg1:
                seg1.Select(false);
                break;
            case SketchPoint point1:
                point1.Select(false);
                break;
        }

        if (elem2 != "")
        {
            switch (findSketchElementByAttribute(elem2))
            {
                case SketchSegment seg2:
                    seg2.Select(true);
                    break;
                case SketchPoint point2:
                    point2.Select(true);
                    break;
            }
        }

        DisplayDimension swDisplayDimension = (DisplayDimension)swModel.AddDimension2(0.05, 0.03, 0);
        Dimension swDimension = (Dimension)swDisplayDimension.GetDimension();
        swDimension.SystemValue = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Adds a dimension of value to one line, or between two entities, and places its text near
    /// them. With one element, which must be a line, the text sits 0.01 to the left of the line's
    /// midpoint. For line (0, 0)-(0.1, 0), the direction is (1, 0), the normal (0, 1), and the text
    /// lands at (0.05, 0.01).
    /// </summary>
    public static void sketch_dimSingleLine(double value, string elem1, string elem2)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

        ((Entity)findSketchElementByAttribute(elem1)).Select(false);
        if (elem2 != "")
            ((Entity)findSketchElementByAttribute(elem2)).Select(true);

        double x = 0;
        double y = 0;
        double z = 0;

        if (elem2 == "")
        {

            // elem1 is looked up again, this time to read the line's end points.
            object swSketchSegment = findSketchElementByAttribute(elem1);

            SketchPoint startPoint = (SketchPoint)((SketchLine)swSketchSegment).GetStartPoint2();
            SketchPoint endPoint = (SketchPoint)((SketchLine)swSketchSegment).GetEndPoint2();

            x = (startPoint.X + endPoint.X) / 2;
            y = (startPoint.Y + endPoint.Y) / 2;

            double x_slope = endPoint.X - startPoint.X;
            double y_slope = endPoint.Y - startPoint.Y;
            // A zero-length line makes slopelen 0, and the text position becomes NaN.
            double slopelen = Math.Sqrt(x_slope * x_slope + y_slope * y_slope);
            x_slope /= slopelen;
            y_slope /= slopelen;
            double orth_x = -y_slope;
            double orth_y = x_slope;

            x += orth_x * 0.01;
            y += orth_y * 0.01;
        }
        else
        {
            object point1 = findSketchElementByAttribute(elem1);
            object point2 = findSketchElementByAttribute(elem2);

            if (point1 is SketchPoint swSketchPoint)
            {
                if (point2 is SketchPoint swSketchPoint2)
                {
                    // Each point counts twice and each line end once, so the text lands halfway
                    // between two points, or between a point and a line's midpoint. Example:
                    // points (0, 0) and (0.1, 0) give (0.05, 0).
                    x = (swSketchPoint2.X + swSketchPoint2.X + swSketchPoint.X + swSketchPoint.X)/4;
                    y = (swSketchPoint2.Y + swSketchPoint2.Y + swSketchPoint.Y + swSketchPoint.Y)/4;

                }
                else if (point2 is SketchSegment swSketchSegment)
                {
                    // The segment is cast to SketchLine, so only a line is accepted here.
                    SketchPoint startPoint = (SketchPoint)((SketchLine)swSketchSegment).GetStartPoint2();
                    SketchPoint endPoint = (SketchPoint)((SketchLine)swSketchSegment).GetEndPoint2();

                    x = ((startPoint.X + endPoint.X + swSketchPoint.X +swSketchPoint.X)/4);
                    y = ((startPoint.Y + endPoint.Y + swSketchPoint.Y + swSketchPoint.Y)/4);
                }
                
            }
            else if (point1 is SketchSegment swSketchSegment)
            {
                if(point2 is SketchPoint swSketchPoint2)
                {
                    SketchPoint startPoint = (SketchPoint)((SketchLine)swSketchSegment).GetStartPoint2();
                    SketchPoint endPoint = (SketchPoint)((SketchLine)swSketchSegment).GetEndPoint2();

                    x = ((startPoint.X + endPoint.X + swSketchPoint2.X + swSketchPoint2.X) / 4);
                    y = ((startPoint.Y + endPoint.Y + swSketchPoint2.Y + swSketchPoint2.Y) / 4);
                }
                else if( point2 is SketchSegment swSketchSegment2)
                {
                    SketchPoint startPoint = (SketchPoint)((SketchLine)swSketchSegment).GetStartPoint2();
                    SketchPoint endPoint = (SketchPoint)((SketchLine)swSketchSegment).GetEndPoint2();
                    SketchPoint startPoint2 = (SketchPoint)((SketchLine)swSketchSegment2).GetStartPoint2();
                    SketchPoint endPoint2 = (SketchPoint)((SketchLine)swSketchSegment2).GetEndPoint2();

                    // For two lines, the text goes at the mean of their four end points. Any type
                    // pair not handled here leaves the text at (0, 0).
                    x = ((startPoint.X + endPoint.X + startPoint2.X + endPoint2.X) / 4);
                    y = ((startPoint.Y + endPoint.Y + startPoint2.Y + endPoint2.Y) / 4);
                }

            }

        }
       
        DisplayDimension swDisplayDimension = (DisplayDimension)swModel.AddDimension2(x, y, z);
        Dimension swDimension = (Dimension)swDisplayDimension.GetDimension();
        swDimension.SystemValue = value;
    }

    /// <summary>
    /// Both lines are trimmed or extended to the point where they meet. The named end ("start" or
    /// "end") of each line stays; the other end moves to the meeting point.
    /// </summary>
    public static string sketch_trimLines(string line1, string line2, string end1, string end2)
    {
        SketchLine swLine1 = (SketchLine)findSketchElementByAttribute(line1);
        SketchLine swLine2 = (SketchLine)findSketchElementByAttribute(line2);
        SketchPoint start1 = (SketchPoint)swLine1.GetStartPoint2();
        SketchPoint endPoint1 = (SketchPoint)swLine1.GetEndPoint2();
        SketchPoint start2 = (SketchPoint)swLine2.GetStartPoint2();
        SketchPoint endPoint2 = (SketchPoint)swLine2.GetEndPoint2();

        double dx1 = endPoint1.X - start1.X, dy1 = endPoint1.Y - start1.Y;
        double dx2 = endPoint2.X - start2.X, dy2 = endPoint2.Y - start2.Y;
        // det is the cross product of the two directions. When it is near 0, the lines are
        // parallel and have no meeting point.
        double det = dx1 * dy2 - dy1 * dx2;
        if (Math.Abs(det) < 1e-15)
            return "ERROR: Linien schneiden sich nicht";

        double t = ((start2.X - start1.X) * dy2 - (start2.Y - start1.Y) * dx2) / det;
        double x = start1.X + t * dx1;
        double y = start1.Y + t * dy1;

        (end1 == "start" ? endPoint1 : start1).SetCoords(x, y, 0);
        (end2 == "start" ? endPoint2 : start2).SetCoords(x, y, 0);
        // Any value other than "start" in end1 or end2 keeps the end point and moves the start.
        return "OK";
    }

    public static void sketch_createFillet(string line1, string line2, string value)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager swSketchMgr = swModel.SketchManager;

        ((SketchSegment)findSketchElementByAttribute(line1)).Select(false);
        ((SketchSegment)findSketchElementByAttribute(line2)).Select(true);
        // value is a radius string that must use a dot as the decimal separator.
        swSketchMgr.CreateFillet(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture), (int)swFilletOptions_e.swFilletOptionsKeepTrim);
    }

    /// <summary>
    /// Returns "x y" for the start or end of a line, arc or spline, in metres; any value other than
    /// "start" gives the end. Other segment kinds, such as circles, have no case and return the
    /// error.
    /// </summary>
    public static string sketch_getPointCordOfLine(string line1, string startOrend)
    {
        SketchPoint swSketchPoint = null;
        SketchSegment swSketchSegment = (SketchSegment)findSketchElementByAttribute(line1);

        // GetType here is the sketch segment's own method returning its kind as a number, not
        // object.GetType.
        switch (swSketchSegment.GetType())
        {
            case (int)swSketchSegments_e.swSketchLINE:
                swSketchPoint = startOrend == "start" ? (SketchPoint)((SketchLine)swSketchSegment).GetStartPoint2() : (SketchPoint)((SketchLine)swSketchSegment).GetEndPoint2();
                break;
            case (int)swSketchSegments_e.swSketchARC:
                swSketchPoint = startOrend == "start" ? (SketchPoint)((SketchArc)swSketchSegment).GetStartPoint2() : (SketchPoint)((SketchArc)swSketchSegment).GetEndPoint2();
                break;
            case (int)swSketchSegments_e.swSketchSPLINE:
                object[] swPoint = (object[])((SketchSpline)swSketchSegment).GetPoints2();
                // For a spline, the first and last of its points are its ends.
                swSketchPoint = startOrend == "start" ? (SketchPoint)swPoint[0] : (SketchPoint)swPoint[swPoint.Length - 1];
                break;
        }

        if (swSketchPoint == null)
            return "ERROR: Punkt nicht gefunden";

        // The coordinates are formatted invariantly, as every command parses its numbers.
        return swSketchPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + swSketchPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Does the same lookup as sketch_getPointCordOfLine but returns the point's reference, for use
    /// with sketch_addConstraint or sketch_dimSingleLine.
    /// </summary>
    public static string sketch_getPointOfLine(string line1, string startOrend)
    {
        SketchPoint swSketchPoint = null;
        SketchSegment swSketchSegment = (SketchSegment)findSketchElementByAttribute(line1);

        switch (swSketchSegment.GetType())
        {
            case (int)swSketchSegments_e.swSketchLINE:
                swSketchPoint = startOrend == "start" ? (SketchPoint)((SketchLine)swSketchSegment).GetStartPoint2() : (SketchPoint)((SketchLine)swSketchSegment).GetEndPoint2();
                break;
            case (int)swSketchSegments_e.swSketchARC:
                swSketchPoint = startOrend == "start" ? (SketchPoint)((SketchArc)swSketchSegment).GetStartPoint2() : (SketchPoint)((SketchArc)swSketchSegment).GetEndPoint2();
                break;
            case (int)swSketchSegments_e.swSketchSPLINE:
                object[] swPoint = (object[])((SketchSpline)swSketchSegment).GetPoints2();
                swSketchPoint = startOrend == "start" ? (SketchPoint)swPoint[0] : (SketchPoint)swPoint[swPoint.Length - 1];
                break;
        }

        if (swSketchPoint == null)
            return "ERROR: Punkt nicht gefunden";

        return addAttributeToSketchElement(swSketchPoint);
    }

    /// <summary>
    /// Draws a fixed construction line from the origin, 0.1 along the sketch x axis, which
    /// part_revolve can use as its axis.
    /// </summary>
    public static string sketch_drawAchse()
    {
        checkSketchAktive();

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager sketchManager = swModel.SketchManager;
        SketchSegment achse = sketchManager.CreateLine(0, 0, 0, 0.1, 0, 0);
        achse.ConstructionGeometry = true;
        achse.Select(false);
        swModel.SketchAddConstraints("sgFIXED");
        return addAttributeToSketchElement(achse);
    }

    /// <summary>
    /// Draws a straight slot of width breite whose outer ends lie at the given start and end
    /// points. The arguments come in the order start_x, end_x, start_y, end_y.
    /// </summary>
    public static void sketch_drawSlot(double breite, double start_x, double end_x, double start_y, double end_y)
    {
        checkSketchAktive();

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager swSketchManager = swModel.SketchManager;

        // The arc centres lie half the width inside the ends, along the slot.
        double length = Math.Sqrt((end_x - start_x) * (end_x - start_x) + (end_y - start_y) * (end_y - start_y));
        // Example: start (0, 0), end (0.1, 0) and breite 0.02 give length 0.1, dx 0.01 and centres
        // (0.01, 0) and (0.09, 0), so the round ends reach 0 and 0.1. A start equal to the end
        // gives length 0 and NaN offsets.
        double dx = (end_x - start_x) / length * breite / 2;
        double dy = (end_y - start_y) / length * breite / 2;
        swSketchManager.CreateSketchSlot((int)swSketchSlotCreationType_e.swSketchSlotCreationType_line,
                                        (int)swSketchSlotLengthType_e.swSketchSlotLengthType_CenterCenter,
                                        breite,
                                        start_x + dx, start_y + dy, 0,
                                        end_x - dx, end_y - dy, 0, 0, 0, 0, 1, true);
        
    }

    /// <summary>
    /// Draws a six-sided polygon centred at (x, y) whose circle gets the dimension sw. The
    /// direction of the first vertex depends on the plane the sketch lies on.
    /// </summary>
    public static void sketch_drawSechseck(double x, double y, double sw)
    {
        checkSketchAktive();

        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        SketchManager swSketchManager = swModel.SketchManager;

        Sketch swSketch = swSketchManager.ActiveSketch;

        object FeatReferencedSketch;
        int ErrorReferencedSketch = 0;
        // The entity the sketch was made on: a named plane, or a face when the sketch sits on a
        // model face.
        FeatReferencedSketch = swSketch.GetReferenceEntity(ref ErrorReferencedSketch);

        // A sketch on a model face refers to the face, which has no name.
        string ReferenceEntityName = (FeatReferencedSketch as Feature)?.Name;

        double x_help = 0;
        double y_help = 0;
        double rot = 0;

        // The plane names are compared exactly and are case-sensitive. Only "Ebene rechts" puts
        // the first vertex on y; every other plane and a face put it on x.
        if (ReferenceEntityName == "Ebene vorne")
        {
            x_help = sw / 2;
        }
        else if (ReferenceEntityName == "Ebene oben")
        {
            x_help = sw / 2;
        }
        else if (ReferenceEntityName == "Ebene rechts")
        {
            y_help = sw / 2;
        }
        else
        {
            x_help = sw / 2;
        }

        // The second point lies sw / 2 from the centre, so the polygon's circle has radius sw / 2;
        // sw 0.013, for example, puts it 0.0065 along x. The 6 is the number of sides.
        object[] polygon = (object[])swSketchManager.CreatePolygon(x, y, 0, x + x_help, y + y_help, rot, 6, true);

        foreach (object skElem in polygon)
        {
            SketchSegment seg = (SketchSegment)skElem;
            int t = seg.GetType();
            // The polygon's arc gets the dimension set to sw, and its centre is moved to (x, y).
            if (t == (int)swSketchSegments_e.swSketchARC)
            {
                seg.Select(false);
                DisplayDimension swDispDim = (DisplayDimension)swModel.AddDimension2(0.05, 0.03, 0);
                Dimension swDim = (Dimension)swDispDim.GetDimension();
                swDim.SystemValue = sw;

                SketchArc skC = (SketchArc)seg;
                SketchPoint skCP = (SketchPoint)skC.GetCenterPoint2();
                skCP.SetCoords(x, y, 0);
            }
        }
    }
}
