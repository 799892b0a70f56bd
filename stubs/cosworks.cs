// Stand-in for the SolidWorks Simulation add-in (SolidWorks is the host CAD system, not rebuilt here):
// one static study of the active part, with only the members that the command server calls. It solves
// nothing: the mesh has nodes at each face's edge ends and centre, and each node's value is its
// distance from the origin in millimetres.
using System.Collections.Generic;
using System.Linq;
using SolidWorks.Interop.sldworks;

namespace SolidWorks.Interop.cosworks
{
    public enum swsMeshQuality_e { swsMeshQualityHigh = 1 }

    public enum swsLinearUnit_e { swsLinearUnitMillimeters = 0 }

    // The object that the application hands out for the add-in.
    public class SimulationAddIn
    {
        public CosmosWorks CosmosWorks = new CosmosWorks();
    }

    public class CosmosWorks
    {
        public CWModelDoc ActiveDoc => SldWorks.Current.ActiveDoc is PartDoc part ? new CWModelDoc(part) : null;
    }

    public class CWModelDoc
    {
        public CWStudyManager StudyManager;

        internal CWModelDoc(PartDoc part) { StudyManager = new CWStudyManager { Study = new CWStudy(part) }; }
    }

    public class CWStudyManager
    {
        public int ActiveStudy;
        internal CWStudy Study;

        public CWStudy GetStudy(int index) => index == 0 ? Study : null;
    }

    public class CWStudy
    {
        public CWMesh Mesh;
        public CWResults Results;
        internal readonly PartDoc Part;
        internal Dictionary<Face2, List<(int Number, double[] Position)>> Nodes;
        internal Dictionary<int, float> Values;

        internal CWStudy(PartDoc part)
        {
            Part = part;
            Mesh = new CWMesh { Study = this };
            Results = new CWResults { Study = this };
        }

        internal object[] Faces => (object[])((Body2)((object[])Part.GetBodies2(0, true))?[0])?.GetFaces();

        public int CreateMesh(int units, double elementSize, double tolerance)
        {
            object[] faces = Faces;
            if (faces == null)
                return 1;
            int number = 0;
            Nodes = faces.Cast<Face2>().ToDictionary(f => f, f =>
            {
                double[] box = (double[])f.GetBox();
                return f.Edges.SelectMany(e => new[] { e.Points[0], e.Points[e.Points.Count - 1] })
                    .Append(new[] { (box[0] + box[3]) / 2, (box[1] + box[4]) / 2, (box[2] + box[5]) / 2 })
                    .Select(p => (++number, p)).ToList();
            });
            return 0;
        }

        public int RunAnalysis()
        {
            if (Nodes == null)
                return 1;
            Values = Nodes.Values.SelectMany(n => n).ToDictionary(n => n.Number, n => (float)(Vec.Length(n.Position) * 1000));
            return 0;
        }
    }

    public class CWMesh
    {
        public int Quality;
        internal CWStudy Study;

        // A twentieth of the part's diagonal, in millimetres.
        public void GetDefaultElementSizeAndTolerance(int units, ref double elementSize, ref double tolerance)
        {
            List<double[]> boxes = Study.Faces?.Select(f => (double[])((Face2)f).GetBox()).ToList() ?? new List<double[]>();
            double[] size = Enumerable.Range(0, 3).Select(i => boxes.Count == 0 ? 0 : boxes.Max(b => b[i + 3]) - boxes.Min(b => b[i])).ToArray();
            elementSize = Vec.Length(size) * 1000 / 20;
            tolerance = elementSize / 20;
        }
    }

    public class CWResults
    {
        internal CWStudy Study;

        // Node number and value pairs (the values boxed floats) for the nodes of the given faces.
        public object GetStressForEntities3(bool useNodes, int component, int step, object plot, object entities, int units, int coordinateSystem, int shell, bool reverse, ref int errorCode)
        {
            if (Study.Values == null)
            {
                errorCode = 1;
                return null;
            }
            errorCode = 0;
            return ((object[])entities ?? new object[0]).OfType<Face2>().Where(Study.Nodes.ContainsKey)
                .SelectMany(f => Study.Nodes[f]).SelectMany(n => new object[] { n.Number, Study.Values[n.Number] }).ToArray();
        }
    }
}
