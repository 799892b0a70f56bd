using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SwAttribute = SolidWorks.Interop.sldworks.Attribute;

public static partial class SolidWorksWrapper
{
    private static readonly string[] spezialAttributeParameters = { "at1_name", "at1_param1", "at1_param2", "at1_param3" };

    /// <summary>
    /// Puts an instance of the "at1" attribute on the referenced face. The name and the three
    /// values are parsed invariantly, as the definition holds doubles, and before the instance is
    /// created, so that a value that does not parse leaves the face as it was.
    /// </summary>
    public static void connectSpezialAttribute(string face, string name, string param1, string param2, string param3)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        Face2 swFace = (Face2)findSketchElementByAttribute(face);

        double[] values = Array.ConvertAll(new[] { name, param1, param2, param3 }, v => double.Parse(v, CultureInfo.InvariantCulture));
        SwAttribute swAttribute = (SwAttribute)attrDef.CreateInstance5(swModel, swFace, "at1_" + name, 0, (int)swInConfigurationOpts_e.swAllConfiguration);
        for (int i = 0; i < values.Length; i++)
        {
            Parameter swParameter = (Parameter)swAttribute.GetParameter(spezialAttributeParameters[i]);
            swParameter.SetDoubleValue2(values[i], (int)swInConfigurationOpts_e.swAllConfiguration, "");
        }
    }

    public static string getSpezialAttributeOnFace(string name)
    {
        ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;
        Object[] bodies = (object[])((PartDoc)swModel).GetBodies2((int)swBodyType_e.swSolidBody, true);

        return findFaceBySpezialAttribute(bodies, name);
    }

    /// <summary>
    /// The face is searched on the referenced component, and its reference is taken in the
    /// assembly, so that assembly_selectFace can select it there.
    /// </summary>
    public static string assembly_getSpezialAttributeOnFace(string component, string name)
    {
        Component2 swComp = (Component2)findSketchElementByAttribute(component);
        Object[] bodies = (object[])swComp.GetBodies3((int)swBodyType_e.swSolidBody, out _);

        return findFaceBySpezialAttribute(bodies, name);
    }

    /// <summary>
    /// "" when no face of the component carries an "at1" attribute. Otherwise each attribute adds a
    /// space and its four values. A top-level component's entry starts with its reference; one
    /// inside a subassembly is written as **parent**name**values, which
    /// assembly_getSpezialAttributeOnPart turns into its reference.
    /// </summary>
    private static string ProcessComponent(Component2 swComp, string result)
    {
        Object[] bodies = (object[])swComp.GetBodies3((int)swBodyType_e.swSolidBody, out _);
        if (bodies == null)
            return result;

        string values = "";
        foreach (Body2 swBody in bodies)
        {
            foreach (Face2 swFace in (object[])swBody.GetFaces())
            {
                foreach (double[] attribute in getSpezialAttributes(swFace))
                    values += " " + string.Join(" ", attribute.Select(v => v.ToString(CultureInfo.InvariantCulture)));
            }
        }

        if (values == "")
            return result;
        if (swComp.GetParent() != null)
            return result + "**" + swComp.GetParent().Name2 + "**" + swComp.Name2 + "**" + values;
        return result + addAttributeToComponentElement(swComp) + values;
    }

    private static string findFaceBySpezialAttribute(Object[] bodies, string name)
    {
        double value = double.Parse(name, CultureInfo.InvariantCulture);
        Body2 swBody = (Body2)bodies[0];

        foreach (Face2 swFace in (object[])swBody.GetFaces())
        {
            if (getSpezialAttributes(swFace).Any(attribute => attribute[0] == value))
                return addAttributeToFeatureElement(swFace);
        }
        return "ERROR: Fläche nicht gefunden";
    }

    /// <summary>
    /// The four values of every "at1" attribute on the face, found by the definition's name.
    /// </summary>
    private static List<double[]> getSpezialAttributes(Face2 swFace)
    {
        List<double[]> result = new List<double[]>();
        SwAttribute swAttribute;
        for (int i = 0; (swAttribute = (SwAttribute)((Entity)swFace).FindAttribute(attrDef, i)) != null; i++)
            result.Add(spezialAttributeParameters.Select(p => ((Parameter)swAttribute.GetParameter(p)).GetDoubleValue()).ToArray());
        return result;
    }
}
