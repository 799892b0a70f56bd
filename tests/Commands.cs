using System;
using System.Linq;
using SolidWorks.Interop.sldworks;
using Xunit;

// The wrapper keeps its state in static fields, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Commands as the server hands them on, and a look at what they did in the stand-in.
internal static class Commands
{
    public static string Cmd(string method, params string[] p) =>
        CommandDispatcher.ProcessCommand(new CommandRequest
        {
            method = method,
            param1 = p.ElementAtOrDefault(0) ?? "",
            param2 = p.ElementAtOrDefault(1) ?? "",
            param3 = p.ElementAtOrDefault(2) ?? "",
            param4 = p.ElementAtOrDefault(3) ?? "",
            param5 = p.ElementAtOrDefault(4) ?? ""
        });

    public static void NewPart()
    {
        Assert.Equal("Befehl ausgeführt", Cmd("connectToSolidWorks"));
        Cmd("base_createNew", "1");
    }

    // The front-plane rectangle (0, 0)-(0.1, 0.05) extruded by 0.02; the extrusion's reference.
    public static string Block()
    {
        Cmd("sketch_create", "");
        Cmd("sketch_drawLine", "0", "0", "0.1", "0");
        Cmd("sketch_drawLine", "0.1", "0", "0.1", "0.05");
        Cmd("sketch_drawLine", "0.1", "0.05", "0", "0.05");
        Cmd("sketch_drawLine", "0", "0.05", "0", "0");
        Cmd("sketch_close");
        return Cmd("part_extrude", "0.02", "", "");
    }

    public static void Circle(string plane, string x, string y, string r)
    {
        Cmd("sketch_create", plane);
        Cmd("sketch_drawCircle", x, y, r);
        Cmd("sketch_close");
    }

    // A pin of diameter 0.008 at (0.05, 0.025), extruded 0.03 from the front plane.
    public static string Pin()
    {
        Circle("", "0.05", "0.025", "0.004");
        return Cmd("part_extrude", "0.03", "", "");
    }

    public static ModelDoc2 Doc => (ModelDoc2)SolidWorksWrapper.swApp.ActiveDoc;

    public static T Get<T>(string reference) =>
        (T)Doc.Extension.GetObjectByPersistReference3(Convert.FromBase64String(reference), out _);

    public static string NewDirectory()
    {
        string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "swtest-" + Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(dir);
        return dir;
    }
}
