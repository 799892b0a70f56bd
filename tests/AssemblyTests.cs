/*
 * Drives the command dispatcher through Cmd to save, reopen and close parts, then build assemblies
 * from them and mate faces of their components. Results are checked on the objects that the
 * returned persistent references resolve to. SavePlate leaves a block-and-pin part on disk with no
 * document open. assembly_addPart then loads that part from the path it returns, which has no
 * extension.
 */
using System;
using System.IO;
using System.Linq;
using SolidWorks.Interop.sldworks;
using Xunit;
using static Commands;

public class AssemblyTests
{
    // A block with a pin of diameter 0.008 at (0.05, 0.025), saved as <dir>/platte.sldprt and closed.
    private static string SavePlate(string dir)
    {
        NewPart();
        Block();
        Pin();
        string path = Path.Combine(dir, "platte");
        Cmd("base_save", path, "1");
        Cmd("base_close", "platte.sldprt");
        // This path has no extension, and assembly_addPart takes it with type 1.
        return path;
    }

    [Fact]
    public void Parts_are_saved_opened_and_worked_on_again()
    {
        NewPart();
        string block = Block();
        string top = Cmd("part_searchFaceOnPoint", "0.05", "0.025", "0.03");
        // The dot in the folder name checks that only the file's own extension is replaced:
        // platte.teil is written as v1.2/platte.sldprt.
        string dir = Path.Combine(NewDirectory(), "v1.2");
        Directory.CreateDirectory(dir);

        Assert.Equal("OK", Cmd("base_save", Path.Combine(dir, "platte.teil"), "1"));
        Assert.True(File.Exists(Path.Combine(dir, "platte.sldprt")));
        Assert.Equal("OK", Cmd("base_close", "platte.sldprt"));
        Assert.Null(SolidWorksWrapper.swApp.ActiveDoc);

        // Opening by a path without extension answers the document's title. The face search then
        // gives the same reference string as before saving, so references hold across the save and
        // reopen.
        Assert.Equal("platte.sldprt", Cmd("base_open", Path.Combine(dir, "platte"), "1"));
        Assert.Equal(top, Cmd("part_searchFaceOnPoint", "0.05", "0.025", "0.03"));
        Assert.Contains(top, Cmd("part_getFacesOfFeature", block).Split(';'));
        Cmd("sketch_create", top);
        Cmd("sketch_drawCircle", "0.02", "0.025", "0.004");
        Cmd("sketch_close");
        Assert.Equal("Schnitt-Extrusion1", Get<Feature>(Cmd("part_cut", "0.005", "", "1")).Name);

        Cmd("base_createNew", "2");
        Cmd("base_save", Path.Combine(dir, "gruppe"), "2");
        Assert.True(File.Exists(Path.Combine(dir, "gruppe.sldasm")));
    }

    [Fact]
    public void Assemblies_take_parts_standard_parts_subassemblies_and_colours()
    {
        string dir = Directory.CreateDirectory(Path.Combine(NewDirectory(), "v1.2")).FullName;
        string plate = SavePlate(dir);
        NewPart();
        Cmd("part_addNewConfiguration", "M8");
        // assembly_addNormteil finds standard parts by file name in the Normteile folder next to
        // the test binaries, so the part with its M8 configuration is saved there.
        Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Normteile"));
        Cmd("base_save", Path.Combine(AppContext.BaseDirectory, "Normteile", "DIN912"), "1");

        // This is Baugruppe1 even though parts were made before it, because titles are numbered
        // per document type.
        Assert.Equal("Baugruppe1", Cmd("base_createNew", "2"));
        string p1 = Cmd("assembly_addPart", plate, "1");
        string p2 = Cmd("assembly_addPart", plate, "1");
        string screw = Cmd("assembly_addNormteil", "DIN912.sldprt", "M8");
        Assert.Equal(("DIN912-1", "M8"), (Get<Component2>(screw).Name2, Get<Component2>(screw).Configuration));
        // All components are answered as references joined by semicolons, in the order they were
        // added.
        Assert.Equal(string.Join(";", p1, p2, screw), Cmd("assembly_getAllParts"));
        // An empty second parameter searches the top level. platte-3 does not exist, since only
        // two plates were added.
        Assert.Equal(p2, Cmd("assembly_getPartInAssembly", "platte-2", ""));
        Assert.Equal("ERROR: Bauteil nicht gefunden", Cmd("assembly_getPartInAssembly", "platte-3", ""));

        Assert.Equal("OK", Cmd("assembly_changeColorOfPart", p1, "1", "0.5", "0"));
        Assert.Equal(new[] { 1, 0.5, 0 }, Get<Component2>(p1).MaterialPropertyValues.Take(3));

        Cmd("base_save", Path.Combine(dir, "unter"), "2");
        Cmd("base_createNew", "2");
        string sub = Cmd("assembly_addPart", Path.Combine(dir, "unter"), "2");
        // There are four entries, the subassembly and its three components, so the listing reaches
        // into subassemblies.
        Assert.Equal(4, Cmd("assembly_getAllParts").Split(';').Length);
        // Naming the subassembly finds the nested plate, whose name carries the path
        // unter-1/platte-2.
        Component2 child = Get<Component2>(Cmd("assembly_getPartInAssembly", "platte-2", "unter"));
        Assert.Equal("unter-1/platte-2", child.Name2);
        Assert.Same(Get<Component2>(sub), child.GetParent());
    }

    [Fact]
    public void Mates_join_the_faces_selected_on_components()
    {
        string plate = SavePlate(NewDirectory());
        Cmd("base_createNew", "2");
        string p1 = Cmd("assembly_addPart", plate, "1");
        string p2 = Cmd("assembly_addPart", plate, "1");

        // Axis 3 is z. With 1 it picks p1's highest face, the pin top at z 0.03, and with 0 it
        // picks p2's bottom at z 0, as the box check below shows.
        Assert.Equal("OK", Cmd("assembly_selectFaceExtreme", p1, "3", "1"));
        Assert.Equal("OK", Cmd("assembly_selectFaceExtreme", p2, "3", "0"));
        Assert.Equal("OK", Cmd("assembly_addConstraint", "COINCIDENT"));
        Mate2 coincident = ((AssemblyDoc)Doc).Mates.Last();
        Assert.Equal(new[] { 0.03, 0.0 }, coincident.Entities.Select(f => ((double[])((Face2)f).GetBox())[2]));
        Assert.Equal(0, Doc.SelectionManager.GetSelectedObjectCount2(-1));

        // The point (0.05, 0.029) is 0.004 from the pin axis at (0.05, 0.025), so it lies exactly
        // on the cylinder of diameter 0.008.
        Assert.Equal("OK", Cmd("assembly_selectCylinderOnPosition", p1, "0.05", "0.029", "0.01", "0.008"));
        Assert.Equal("OK", Cmd("assembly_selectSmallestCylinder", p2, "0.05", "0.025", "0", "3"));
        Assert.Equal("OK", Cmd("assembly_addConstraint", "CONCENTRIC"));
        Mate2 concentric = ((AssemblyDoc)Doc).Mates.Last();
        Assert.Equal(2, concentric.Entities.Count(f => ((Face2)f).GetSurface().IsCylinder()));

        Assert.Equal("OK", Cmd("assembly_selectFaceOnPosition", p1, "0.02", "0.025", "0.02"));
        Assert.Equal(0.02, ((double[])((Face2)Doc.SelectionManager.GetSelectedObject6(1, -1)).GetBox())[5]);
    }

    [Fact]
    public void A_position_off_the_component_finds_no_face()
    {
        string plate = SavePlate(NewDirectory());
        Cmd("base_createNew", "2");
        string p1 = Cmd("assembly_addPart", plate, "1");
        // The plate spans 0.1 by 0.05 by 0.03 from the origin, so (0.5, 0.5, 0.5) touches no face.
        Assert.Equal("ERROR: Fläche nicht gefunden", Cmd("assembly_selectFaceOnPosition", p1, "0.5", "0.5", "0.5"));
        Assert.Equal("ERROR: Zylinder nicht gefunden", Cmd("assembly_selectSmallestCylinder", p1, "0.05", "0.025", "0", "1"));
    }
}
