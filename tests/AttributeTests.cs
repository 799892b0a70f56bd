/*
 * Checks special attributes, which tie an id and three values to a face, first inside one part and
 * then through components of an assembly and a subassembly. A second group of tests reads the
 * highest stress on a feature's faces. Each test builds its part with the Commands helpers and
 * reads results back from the answers or the faces their references resolve to.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using SolidWorks.Interop.sldworks;
using Xunit;
using static Commands;

public class AttributeTests
{
    /// <summary>
    /// The point is 0.01 above the block's top at z 0.02. The search still answers that face, as
    /// the box check in the second test shows.
    /// </summary>
    private static string Top() => Cmd("part_searchFaceOnPoint", "0.05", "0.025", "0.03");

    [Fact]
    public void Special_attributes_mark_faces_of_a_part()
    {
        NewPart();
        Block();
        string top = Top();
        Assert.Equal("OK", Cmd("addSpezialAttribute", ""));
        Assert.Equal("OK", Cmd("connectSpezialAttribute", top, "1", "0.5", "0", "0"));
        Assert.Equal(top, Cmd("getSpezialAttributeOnFace", "1"));
        Assert.Equal("ERROR: Fläche nicht gefunden", Cmd("getSpezialAttributeOnFace", "2"));

        // A value that does not parse leaves no attribute on the face.
        Assert.StartsWith("ERROR: ", Cmd("connectSpezialAttribute", top, "3", "", "8", "9"));
        Assert.Equal("ERROR: Fläche nicht gefunden", Cmd("getSpezialAttributeOnFace", "3"));
    }

    [Fact]
    public void Special_attributes_are_listed_per_component_and_mate_their_faces()
    {
        string dir = NewDirectory();
        NewPart();
        Block();
        Cmd("connectSpezialAttribute", Top(), "1", "0.5", "0", "0");
        Cmd("base_save", Path.Combine(dir, "platte"), "1");
        Cmd("base_createNew", "1");
        Block();
        Cmd("base_save", Path.Combine(dir, "leer"), "1");

        Cmd("base_createNew", "2");
        string plate = Cmd("assembly_addPart", Path.Combine(dir, "platte"), "1");
        string empty = Cmd("assembly_addPart", Path.Combine(dir, "leer"), "1");
        // Only the part carrying an attribute is listed, as its component reference followed by
        // the id and values. leer has none and is left out.
        Assert.Equal(plate + " 1 0.5 0 0", Cmd("assembly_getSpezialAttributeOnPart"));

        string face = Cmd("assembly_getSpezialAttributeOnFace", plate, "1");
        // The face found through the component is the block's top with lowest z 0.02, the one
        // marked in the part.
        Assert.Equal(0.02, ((double[])Get<Face2>(face).GetBox())[2]);
        Assert.Equal("OK", Cmd("assembly_selectFace", plate, face));
        Assert.Equal("OK", Cmd("assembly_selectFaceExtreme", empty, "3", "0"));
        Assert.Equal("OK", Cmd("assembly_addConstraint", "COINCIDENT"));
        Assert.Same(Get<Face2>(face), ((AssemblyDoc)Doc).Mates.Single().Entities[0]);

        // Inside a subassembly the component's own reference in the top assembly is listed.
        Cmd("base_save", Path.Combine(dir, "unter"), "2");
        Cmd("base_createNew", "2");
        Cmd("assembly_addPart", Path.Combine(dir, "unter"), "2");
        string[] entry = Cmd("assembly_getSpezialAttributeOnPart").Split(' ', 2);
        Assert.Equal("unter-1/platte-1", Get<Component2>(entry[0]).Name2);
        Assert.Equal("1 0.5 0 0", entry[1]);
    }

    [Fact]
    public void Stress_is_the_highest_value_on_the_features_faces()
    {
        NewPart();
        Block();
        Pin();

        // The stand-in's value at a node is its distance from the origin in millimetres.
        float block = float.Parse(Cmd("sim_readStress", "Aufsatz-Extrusion1"), CultureInfo.InvariantCulture);
        // The block's farthest corner (0.1, 0.05, 0.02) lies sqrt(0.0129) = 0.113578 m from the
        // origin, which is 113.578 mm to three places.
        Assert.Equal(113.578, block, 3);
        Assert.NotEqual(block, float.Parse(Cmd("sim_readStress", "Aufsatz-Extrusion2"), CultureInfo.InvariantCulture));

        // A part without a body cannot be meshed: the study gives an error.
        Cmd("base_createNew", "1");
        Cmd("sketch_drawPoint", "0.01", "0.01");
        // A failed study answers -1 rather than an ERROR text, unlike an unknown feature name in
        // the next test.
        Assert.Equal("-1", Cmd("sim_readStress", "Skizze1"));
    }

    [Fact]
    public void Stress_of_an_unknown_feature_is_an_error()
    {
        NewPart();
        Block();
        Assert.StartsWith("ERROR: ", Cmd("sim_readStress", "Unbekannt1"));
    }
}
