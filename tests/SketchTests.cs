/*
 * Checks the sketch commands: opening sketches on planes and faces, and drawing lines, points,
 * circles, arcs, splines, axes, hexagons and slots. It also covers trimming, filleting, relations,
 * dimensions, point queries, and document titles and closing. Results are read from the active
 * sketch's segments, in drawing order, and from the objects the answered references resolve to.
 */
using System.Globalization;
using System.Linq;
using SolidWorks.Interop.sldworks;
using Xunit;
using static Commands;

public class SketchTests
{
    [Fact]
    public void Documents_are_titled_closed_and_shown_in_a_configuration()
    {
        Cmd("connectToSolidWorks");
        // Titles are numbered per type: 1 gives Teil, 2 Baugruppe and 3 Zeichnung, so the second
        // part becomes Teil2.
        Assert.Equal("Teil1", Cmd("base_createNew", "1"));
        Assert.Equal("Baugruppe1", Cmd("base_createNew", "2"));
        Assert.Equal("Zeichnung1", Cmd("base_createNew", "3"));
        Assert.Equal("Teil2", Cmd("base_createNew", "1"));

        Assert.Equal("OK", Cmd("base_close", "Teil2"));
        // Closing the newest document activates the one opened before it.
        Assert.Equal("Zeichnung1", Doc.GetTitle());
        Cmd("base_close", "Zeichnung1");
        Cmd("base_close", "Baugruppe1");

        Cmd("part_addNewConfiguration", "Lang");
        Assert.Equal("OK", Cmd("base_changeConfig", "Standard"));
        Assert.Equal("Standard", Doc.ActiveConfiguration);

        // The last open document is closed whatever its name.
        Assert.Equal("OK", Cmd("base_close", "anders"));
        Assert.Null(SolidWorksWrapper.swApp.ActiveDoc);
    }

    [Fact]
    public void Sketches_open_on_named_planes_and_referenced_faces()
    {
        NewPart();
        Block();
        string top = Cmd("part_searchFaceOnPoint", "0.05", "0.025", "0.03");

        Assert.Equal("OK", Cmd("sketch_create", "Ebene oben"));
        Assert.Equal("Ebene oben", ((Feature)Doc.ActiveSketch.GetReferenceEntity(ref Unused)).Name);
        SketchPoint origin = Get<SketchPoint>(Cmd("sketch_getOrigin"));
        Assert.Equal(new[] { "sgFIXED" }, origin.Relations);

        Assert.Equal("OK", Cmd("sketch_create", top));
        Assert.Same(Get<Face2>(top), Doc.ActiveSketch.GetReferenceEntity(ref Unused));
        Assert.Equal("OK", Cmd("sketch_drawSechseck", "0.05", "0.025", "0.013"));
        // A sketch on the block's top face has its origin at that face's height, z 0.02.
        Assert.Equal(new[] { 0, 0, 0.02 }, Doc.ActiveSketch.Origin);

        Assert.Equal("OK", Cmd("sketch_close"));
        Assert.Null(Doc.ActiveSketch);
    }

    [Fact]
    public void Drawing_opens_a_front_sketch_and_places_each_entity()
    {
        NewPart();
        SketchLine line = Get<SketchLine>(Cmd("sketch_drawLine", "0", "0", "0.1", "0"));
        // Drawing without sketch_create first opens a sketch on the front plane.
        Assert.Equal("Ebene vorne", ((Feature)Doc.ActiveSketch.GetReferenceEntity(ref Unused)).Name);
        Assert.Equal(new[] { "sgHORIZONTAL" }, line.Relations);
        SketchPoint point = Get<SketchPoint>(Cmd("sketch_drawPoint", "0.02", "0.03"));
        Assert.Equal((0.02, 0.03), (point.X, point.Y));
        SketchArc circle = Get<SketchArc>(Cmd("sketch_drawCircle", "0.05", "0.025", "0.004"));
        // A circle starts at centre x plus radius: 0.05 + 0.004 = 0.054.
        Assert.Equal(0.054, ((SketchPoint)circle.GetStartPoint2()).X, 12);

        // Centre (0.01, 0) with radius 0.01 from 0 to 90 degrees starts at (0.02, 0) and ends at
        // (0.01, 0.01).
        SketchArc arc = Get<SketchArc>(Cmd("sketch_drawArc", "0.01", "0", "0.01", "0", "90"));
        Assert.Equal((0.02, 0.0), (((SketchPoint)arc.GetStartPoint2()).X, ((SketchPoint)arc.GetStartPoint2()).Y));
        Assert.Equal(0.01, ((SketchPoint)arc.GetEndPoint2()).Y, 12);
        Assert.Equal(new[] { "sgFIXED" }, ((SketchPoint)arc.GetCenterPoint2()).Relations);

        // Points are x, y, z triples separated by p: (0, 0, 0), (0.01, 0.02, 0) and (0.03, 0.01,
        // 0).
        SketchSpline spline = Get<SketchSpline>(Cmd("sketch_drawSpline", "0p0p0p0.01p0.02p0p0.03p0.01p0"));
        SketchPoint[] splinePoints = ((object[])spline.GetPoints2()).Cast<SketchPoint>().ToArray();
        Assert.Equal(new[] { 0, 0.01, 0.03 }, splinePoints.Select(p => p.X));
        Assert.Equal(new[] { "sgFIXED" }, splinePoints[2].Relations);

        SketchLine axis = Get<SketchLine>(Cmd("sketch_drawAchse"));
        Assert.True(axis.ConstructionGeometry);

        // The hexagon is centred at (x, y), its flats sw apart.
        Assert.Equal("OK", Cmd("sketch_drawSechseck", "0.05", "0.02", "0.013"));
        // Five segments came before: the line, circle, arc, spline and axis, since points are not
        // segments. The hexagon's six sides follow, then an arc about the centre at index 6.
        SketchSegment[] hexagon = Doc.ActiveSketch.Segments.Skip(5).ToArray();
        SketchPoint centre = (SketchPoint)((SketchArc)hexagon[6]).GetCenterPoint2();
        Assert.Equal((0.05, 0.02), (centre.X, centre.Y));
        foreach (SketchLine side in hexagon.Take(6).Cast<SketchLine>())
        {
            SketchPoint a = (SketchPoint)side.GetStartPoint2(), b = (SketchPoint)side.GetEndPoint2();
            // Each side's midpoint lies half the width across flats, 0.0065, from the centre.
            Assert.Equal(0.0065, System.Math.Sqrt(System.Math.Pow((a.X + b.X) / 2 - 0.05, 2) + System.Math.Pow((a.Y + b.Y) / 2 - 0.02, 2)), 9);
        }
        Assert.Equal(0.013, ((Dimension)Doc.Parameter("D1@Skizze1")).SystemValue);

        // The slot of width 0.01 spans x 0 to 0.05: arcs about (0.005, 0) and (0.045, 0).
        Assert.Equal("OK", Cmd("sketch_drawSlot", "0.01", "0", "0.05", "0", "0"));
        // Twelve segments come before this one: the five above and the hexagon's seven.
        SketchSegment[] slot = Doc.ActiveSketch.Segments.Skip(12).ToArray();
        // Types 0 and 1 are line and arc, so the segments are a side, an end arc, the other side
        // and the other arc.
        Assert.Equal(new[] { 0, 1, 0, 1 }, slot.Select(s => s.GetType()));
        // The parameters are width, x1, x2, y1 and y2. The arcs sit half the width inside the ends
        // (0.05 - 0.005 and 0 + 0.005), and the first side runs 0.005 above the centre line.
        Assert.Equal(0.045, ((SketchPoint)((SketchArc)slot[1]).GetCenterPoint2()).X, 12);
        Assert.Equal(0.005, ((SketchPoint)((SketchArc)slot[3]).GetCenterPoint2()).X, 12);
        Assert.Equal(0.005, ((SketchPoint)((SketchLine)slot[0]).GetStartPoint2()).Y, 12);

        // A vertical slot from (0.02, 0.005) to (0.02, 0.045) has its arcs about (0.02, 0.01) and (0.02, 0.04).
        Cmd("sketch_drawSlot", "0.01", "0.02", "0.02", "0.005", "0.045");
        // The second slot starts at index 16, so index 17 is its first arc, with y 0.045 - 0.005 =
        // 0.04.
        SketchPoint upper = (SketchPoint)((SketchArc)Doc.ActiveSketch.Segments[17]).GetCenterPoint2();
        Assert.Equal((0.02, 0.04), (System.Math.Round(upper.X, 12), System.Math.Round(upper.Y, 12)));
    }

    [Fact]
    public void Lines_are_trimmed_filleted_constrained_and_dimensioned()
    {
        NewPart();
        string l1 = Cmd("sketch_drawLine", "0", "0", "0.1", "0");
        string l2 = Cmd("sketch_drawLine", "0.1", "-0.01", "0.1", "0.05");

        // l2's start at (0.1, -0.01) moves to the crossing with l1 at (0.1, 0), and its end stays
        // where it was.
        Assert.Equal("OK", Cmd("sketch_trimLines", l1, l2, "start", "end"));
        Assert.Equal("0.1 0", Cmd("sketch_getPointCordOfLine", l2, "start"));
        Assert.Equal("0.1 0.05", Cmd("sketch_getPointCordOfLine", l2, "end"));

        Assert.Equal("OK", Cmd("sketch_createFillet", l1, l2, "0.01"));
        // A 0.01 fillet in the corner at (0.1, 0) pulls l1's end back to x 0.09 and l2's start up
        // to y 0.01. The arc is centred at (0.09, 0.01).
        Assert.Equal("0.09 0", Cmd("sketch_getPointCordOfLine", l1, "end"));
        Assert.Equal(0.01, ((SketchPoint)Get<SketchLine>(l2).GetStartPoint2()).Y, 12);
        SketchPoint filletCentre = (SketchPoint)((SketchArc)Doc.ActiveSketch.Segments.Last()).GetCenterPoint2();
        Assert.Equal((0.09, 0.01), (System.Math.Round(filletCentre.X, 12), System.Math.Round(filletCentre.Y, 12)));

        Assert.Equal("OK", Cmd("sketch_addConstraint", "PERPENDICULAR", l1, l2, ""));
        Assert.Contains("sgPERPENDICULAR", Get<SketchLine>(l1).Relations);
        Assert.Contains("sgPERPENDICULAR", Get<SketchLine>(l2).Relations);

        // This is the first dimension of Skizze1, and part_changeDimension reaches it by that same
        // name.
        Assert.Equal("OK", Cmd("sketch_addDimension", "0.08", l1, ""));
        Assert.Equal(0.08, ((Dimension)Doc.Parameter("D1@Skizze1")).SystemValue);
        Assert.Equal("OK", Cmd("part_changeDimension", "D1@Skizze1", "0.07"));
        Assert.Equal(0.07, ((Dimension)Doc.Parameter("D1@Skizze1")).SystemValue);
    }

    [Fact]
    public void Queries_answer_the_selected_line_its_points_and_invariant_coordinates()
    {
        NewPart();
        string l1 = Cmd("sketch_drawLine", "0", "0", "0.1", "0");
        string l2 = Cmd("sketch_drawLine", "0.1", "-0.01", "0.1", "0.05");
        // The answer is the newest line, l2.
        Assert.Equal(l2, Cmd("sketch_getSelectedLine"));
        string arc = Cmd("sketch_drawArc", "0", "0", "0.01", "0", "90");
        string spline = Cmd("sketch_drawSpline", "0p0p0p0.01p0.02p0p0.03p0.01p0");
        Assert.Same(Get<SketchLine>(l1).GetEndPoint2(), Get<SketchPoint>(Cmd("sketch_getPointOfLine", l1, "end")));

        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // German culture writes decimals with a comma, yet the answers still use a dot. The
            // finally block restores the culture for later tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal("0.1 -0.01", Cmd("sketch_getPointCordOfLine", l2, "start"));
            // The arc centred at (0, 0) with radius 0.01 starts at angle 0, at (0.01, 0). The
            // spline ends at its last point, (0.03, 0.01).
            Assert.Equal("0.01 0", Cmd("sketch_getPointCordOfLine", arc, "start"));
            Assert.Equal("0.03 0.01", Cmd("sketch_getPointCordOfLine", spline, "end"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Sketch_mistakes_answer_error_texts()
    {
        NewPart();
        string l1 = Cmd("sketch_drawLine", "0", "0", "0.1", "0");
        string l2 = Cmd("sketch_drawLine", "0", "0.01", "0.1", "0.01");
        // Parallel lines at y 0 and y 0.01 have no crossing to trim to.
        Assert.Equal("ERROR: Linien schneiden sich nicht", Cmd("sketch_trimLines", l1, l2, "start", "start"));

        // A reference resolves only in the document that gave it.
        Cmd("base_createNew", "1");
        Assert.StartsWith("ERROR: ", Cmd("sketch_getPointCordOfLine", l1, "end"));
    }

    /// <summary>
    /// This holds the by-ref argument of GetReferenceEntity, and the tests never read it.
    /// </summary>
    private static int Unused;
}
