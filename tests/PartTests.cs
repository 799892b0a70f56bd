/*
 * Exercises the part commands: extrusions and cuts, a revolve, reference planes, a circular
 * pattern, lofts, fillets, threads, holes, the position searches, and changes of dimensions and
 * configurations. Features are built on the 0.1 by 0.05 by 0.02 block and the pin from Commands.
 * Results are checked on the objects that the returned references resolve to, mostly through face
 * boxes and surface parameters.
 */
using System.Linq;
using SolidWorks.Interop.sldworks;
using Xunit;
using static Commands;

public class PartTests
{
    /// <summary>
    /// GetBox gives the lowest x, y and z, then the highest. Rounding to 12 places lets a sum such
    /// as 0.02 + 0.01 compare equal to 0.03.
    /// </summary>
    private static double[] Box(string face) => ((double[])Get<Face2>(face).GetBox()).Select(v => System.Math.Round(v, 12)).ToArray();

    [Fact]
    public void Extrusions_and_cuts_make_walls_between_their_heights()
    {
        NewPart();
        string block = Block();
        Assert.Equal("Aufsatz-Extrusion1", Get<Feature>(block).Name);
        // A box has six faces: top, bottom and four walls.
        Assert.Equal(6, Cmd("part_getFacesOfFeature", block).Split(';').Length);

        // Reversed from an offset start: from 0.03 down to 0.02.
        Circle("", "0.05", "0.025", "0.004");
        string pin = Cmd("part_getFacesOfFeature", Cmd("part_extrude", "0.01", "-1", "0.03")).Split(';')[0];
        Assert.Equal((0.02, 0.03), (Box(pin)[2], Box(pin)[5]));

        // A blind cut goes into the face it is sketched on; through all crosses the part.
        string top = Cmd("part_searchFaceOnPoint", "0.02", "0.025", "0.03");
        Circle(top, "0.02", "0.025", "0.004");
        // Box decodes the whole answer, so each cut here must report a single face. A cut 0.005
        // deep from z 0.02 spans 0.015 to 0.02.
        string blind = Cmd("part_getFacesOfFeature", Cmd("part_cut", "0.005", "", "1"));
        Assert.Equal((0.015, 0.02), (Box(blind)[2], Box(blind)[5]));
        Circle(top, "0.08", "0.025", "0.004");
        // Depth -2 selects through all, and the face then spans the part's full height, 0 to 0.03.
        string through = Cmd("part_getFacesOfFeature", Cmd("part_cut", "-2", "", "1"));
        Assert.Equal((0.0, 0.03), (Box(through)[2], Box(through)[5]));
        Assert.Equal("Schnitt-Extrusion2", ((Feature)Doc.FeatureByPositionReverse(0)).Name);
    }

    [Fact]
    public void Revolve_turns_the_profile_about_the_sketch_axis()
    {
        NewPart();
        Cmd("sketch_create", "");
        // The axis lies on the x axis through the origin, as the cylinder parameters below show.
        Cmd("sketch_drawAchse");
        Cmd("sketch_drawLine", "0", "0.01", "0.05", "0.01");
        Cmd("sketch_drawLine", "0.05", "0.01", "0.05", "0.02");
        Cmd("sketch_drawLine", "0.05", "0.02", "0", "0.03");
        Cmd("sketch_close");

        Feature revolve = Get<Feature>(Cmd("part_revolve"));
        Assert.Equal("Rotation1", revolve.Name);
        Surface[] surfaces = ((object[])revolve.GetFaces()).Select(f => ((Face2)f).GetSurface()).ToArray();
        // Each profile line gives one face. y = 0.01 turned about x gives a cylinder, the vertical
        // line at x 0.05 gives a plane, and the slanted line gives a face that is neither.
        Assert.Equal(new[] { (false, true), (true, false), (false, false) }, surfaces.Select(s => (s.IsPlane(), s.IsCylinder())));
        // Cylinder parameters are a point on the axis, the axis direction and the radius. Here the
        // radius is 0.01, the profile's distance from the axis.
        Assert.Equal(new[] { 0, 0, 0, 1.0, 0, 0, 0.01 }, (double[])surfaces[0].CylinderParams);
    }

    [Fact]
    public void Planes_axes_patterns_and_lofts_keep_their_inputs()
    {
        NewPart();
        string block = Block();
        string top = Cmd("part_searchFaceOnPoint", "0.05", "0.025", "0.03");

        string plane = Cmd("part_createPlane", "1", top, "0.01");
        // Type 1 offsets from the top face, so 0.02 + 0.01 puts the plane's origin at z 0.03.
        Assert.Equal(("Ebene1", 0.03), (Get<Feature>(plane).Name, Get<Feature>(plane).Origin[2]));
        Assert.Equal("OK", Cmd("part_hideFeature", plane));
        Assert.True(Get<Feature>(plane).Hidden);

        Feature pattern = Get<Feature>(Cmd("part_circularpattern", "6", block, "", "", ""));
        Assert.Equal("Kreismuster1", pattern.Name);
        // The first input is the axis the pattern turns about, along -z. The patterned feature and
        // the count 6 follow.
        Assert.Equal(new[] { 0, 0, -1.0 }, ((Feature)pattern.Inputs[0]).Direction);
        Assert.Equal(new object[] { Get<Feature>(block), 6 }, pattern.Inputs.Skip(1).Take(2));

        Cmd("sketch_create", "");
        Cmd("sketch_drawCircle", "0", "0", "0.01");
        Circle("Ebene1", "0", "0", "0.005");
        Circle(plane, "0", "0", "0.003");
        Feature loft = Get<Feature>(Cmd("part_ExtrusionAusgeformt"));
        // Profiles are listed newest first. Skizze3 and Skizze4 both lie on Ebene1, once by name
        // and once by reference. Skizze2 is the front sketch that was left open, and Skizze1
        // belongs to the block.
        Assert.Equal(new[] { "Skizze4", "Skizze3", "Skizze2" }, loft.Inputs.Cast<Feature>().Select(f => f.Name));
        Assert.Equal("Schnitt-Ausformung1", Get<Feature>(Cmd("part_CutAusgeformt")).Name);
    }

    [Fact]
    public void Fillets_threads_and_holes_land_on_the_geometry_found()
    {
        NewPart();
        string block = Block();
        // (0.05, 0, 0.02) is the midpoint of the block's top front edge, which runs from (0, 0,
        // 0.02) to (0.1, 0, 0.02).
        string edge = Cmd("part_searchEdgeOnPoint", block, "0.05", "0", "0.02");
        Feature fillet = Get<Feature>(Cmd("part_createRadius", edge, "0.002"));
        Assert.Equal(("Verrundung1", Get<Edge>(edge)), (fillet.Name, (Edge)fillet.Inputs.Single()));

        Pin();
        Feature thread = Get<Feature>(Cmd("part_createThread", "0.008", "0.01", "z", "0.03"));
        Assert.Equal(0.03, ((double[])((Curve)((Edge)thread.Inputs[0]).GetCurve()).CircleParams)[2]);
        // The thread lies on the pin's top edge, centred at z 0.03, and diameter 0.008 is named
        // M8.
        Assert.Equal(new object[] { "M8", 0.008, 0.01 }, thread.Inputs.Skip(1));

        Cmd("sketch_create", Cmd("part_searchFaceOnPoint", "0.02", "0.01", "0.03"));
        Cmd("sketch_drawPoint", "0.02", "0.01");
        Cmd("sketch_drawPoint", "0.08", "0.01");
        Cmd("sketch_close");
        // Each sketch point gives one hole feature, and their references are joined by semicolons.
        string[] holes = Cmd("part_createHole", "6.6", "0.01").Split(';');
        Assert.Equal(2, holes.Length);
        double[] cylinder = (double[])((Face2)Get<Feature>(holes[1]).Faces[0]).GetSurface().CylinderParams;
        // The second hole stands at the second point on the top face (z 0.02) and bores along -z.
        // Its radius 0.0033 is half of 6.6 mm.
        Assert.Equal(new[] { 0.08, 0.01, 0.02, 0, 0, -1, 0.0033 }, cylinder.Select(v => System.Math.Round(v, 12)));
        // The first hole reaches down to 0.02 - 0.01 = 0.01.
        Assert.Equal(0.01, Box(Cmd("part_getFacesOfFeature", holes[0]))[2], 12);

        // Tapped holes, too, sit at their own sketch points.
        Cmd("sketch_create", Cmd("part_searchFaceOnPoint", "0.02", "0.01", "0.03"));
        Cmd("sketch_drawPoint", "0.02", "0.04");
        Cmd("sketch_drawPoint", "0.08", "0.04");
        Cmd("sketch_close");
        // This is called on the wrapper directly, not through a command. The newest feature's face
        // sits at the second new point, (0.08, 0.04).
        Assert.Equal("OK", SolidWorksWrapper.part_createThreadHole(5, 0.01));
        double[] tapped = (double[])((Feature)Doc.FeatureByPositionReverse(0)).Faces[0].GetSurface().CylinderParams;
        Assert.Equal(new[] { 0.08, 0.04 }, tapped.Take(2).Select(v => System.Math.Round(v, 12)));
    }

    [Fact]
    public void Searches_find_faces_cylinders_and_edges_by_position()
    {
        NewPart();
        string block = Block();
        string top = Cmd("part_searchFaceOnPoint", "0.05", "0.025", "0.03");
        Assert.Equal(new[] { 0, 0, 0.02, 0.1, 0.05, 0.02 }, Box(top));
        Assert.Contains(top, Cmd("part_getFacesOfFeature", block).Split(';'));

        Pin();
        string cylinder = Cmd("part_searchCylinderOnPosition", "0.05", "0.029", "0.01", "0.008");
        // The radius 0.004 is half the diameter 0.008 passed in.
        Assert.Equal(0.004, ((double[])Get<Face2>(cylinder).GetSurface().CylinderParams)[6], 12);

        Edge edge = Get<Edge>(Cmd("part_searchEdgeOnPoint", block, "0.05", "0", "0.02"));
        Assert.Equal(new[] { 0, 0, 0.02 }, (double[])((Vertex)edge.GetStartVertex()).GetPoint());
        Assert.Equal(new[] { 0.1, 0, 0.02 }, (double[])((Vertex)edge.GetEndVertex()).GetPoint());
    }

    [Fact]
    public void Searches_that_find_nothing_answer_OK_or_nothing()
    {
        NewPart();
        string block = Block();
        // Without a pin there is no cylinder, yet the answer is OK. The edge search answers an
        // empty string, not an ERROR text.
        Assert.Equal("OK", Cmd("part_searchCylinderOnPosition", "0.05", "0.025", "0.01", "0.008"));
        Assert.Equal("", Cmd("part_searchEdgeOnPoint", block, "0.05", "0.025", "0.5"));
    }

    [Fact]
    public void Dimensions_radii_and_configurations_change()
    {
        NewPart();
        string block = Block();
        Assert.Equal("OK", Cmd("part_changeDimension", "D1@Aufsatz-Extrusion1", "0.025"));
        Assert.Equal(0.025, ((Dimension)Doc.Parameter("D1@Aufsatz-Extrusion1")).SystemValue);

        Cmd("part_createRadius", Cmd("part_searchEdgeOnPoint", block, "0.05", "0", "0.02"), "0.002");
        // The radius is given in millimetres, so 5 becomes 0.005 m, while part_changeDimension
        // above takes metres.
        Assert.Equal("OK", Cmd("part_changeRadius", "Verrundung1", "5"));
        Assert.Equal(0.005, ((SimpleFilletFeatureData2)((Feature)((PartDoc)Doc).FeatureByName("Verrundung1")).GetDefinition()).Radius);

        // A new configuration answers 1 and becomes active. The same name again answers 0.
        Assert.Equal("1", Cmd("part_addNewConfiguration", "Lang"));
        Assert.Equal("Lang", Doc.ActiveConfiguration);
        Assert.Equal("0", Cmd("part_addNewConfiguration", "Lang"));
        Assert.Equal("OK", Cmd("part_changeConfiguration", "Standard"));
        Assert.Equal("Standard", Doc.ActiveConfiguration);
    }
}
