// Stand-in for SolidWorks (the host CAD system, not rebuilt here): part features and the plain
// faces and edges they describe, with only the members that the command server calls. It is no
// geometry kernel: no rebuild and no boolean operations; the body holds every feature's faces.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    public interface IFeature
    {
        bool Select(bool append);
        bool Select2(bool append, int mark);
        object GetSpecificFeature2();
    }

    public class Feature : Entity, IFeature
    {
        public string Name;
        public double[] Origin, Normal, Direction; // a plane: a point and its normal; an axis: a point and its direction
        public bool Hidden;
        public Sketch Sketch;
        public List<Face2> Faces;
        public List<object> Inputs; // what the feature was made from, as selected and given
        public object Definition;

        public object GetFaces() => Faces?.ToArray<object>();

        /// <summary>
        /// Only a feature with a sketch gives an object here, any other gives null, whereas
        /// SolidWorks returns the specific object for many kinds of feature, such as a reference
        /// plane.
        /// </summary>
        public object GetSpecificFeature2() => Sketch;

        /// <summary>
        /// Null for every feature whose definition is not fillet data, whereas SolidWorks returns
        /// definition objects for many kinds of feature.
        /// </summary>
        public object GetDefinition() => (Definition as SimpleFilletFeatureData2)?.Copy();

        /// <summary>
        /// The data object is stored as given and nothing is rebuilt, whereas SolidWorks rebuilds
        /// the feature from the changed definition.
        /// </summary>
        public bool ModifyDefinition(object data, object topDoc, object component)
        {
            Definition = data;
            return true;
        }
    }

    public interface ISimpleFilletFeatureData2
    {
        bool AccessSelections(object topDoc, object component);
        bool SetRadius(object entity, double radius);
        void ReleaseSelectionAccess();
    }

    public class SimpleFilletFeatureData2 : ISimpleFilletFeatureData2
    {
        public double Radius;

        /// <summary>
        /// Returns true and rolls nothing back, whereas SolidWorks rolls the model back so that the
        /// feature's selections can be reached.
        /// </summary>
        public bool AccessSelections(object topDoc, object component) => true;

        public bool SetRadius(object entity, double radius)
        {
            Radius = radius;
            return true;
        }

        public void ReleaseSelectionAccess() { }

        internal SimpleFilletFeatureData2 Copy() => (SimpleFilletFeatureData2)MemberwiseClone();
    }

    public class FeatureManager
    {
        private readonly ModelDoc2 doc;

        internal FeatureManager(ModelDoc2 doc) { this.doc = doc; }

        /// <summary>
        /// The end conditions, d2 and the draft values are ignored, so the boss is always blind
        /// over d1, whereas SolidWorks honours end conditions such as through all.
        /// </summary>
        public Feature FeatureExtrusion3(bool sd, bool flip, bool dir, int t1, int t2, double d1, double d2, bool draft1, bool draft2, bool draftOutward1, bool draftOutward2, double draftAngle1, double draftAngle2, bool offsetReverse1, bool offsetReverse2, bool translateSurface1, bool translateSurface2, bool merge, bool useFeatureScope, bool useAutoSelect, int t0, double startOffset, bool flipStartOffset)
        {
            double start = t0 == (int)swStartConditions_e.swStartOffset ? startOffset : 0;
            return Sweep("Aufsatz-Extrusion", TakeSketch(), start, start + (dir ? -d1 : d1), false, d1);
        }

        // Blind from the sketch plane (or the offset), or through all: across the part along the sketch normal.
        public Feature FeatureCut4(bool sd, bool flip, bool dir, int t1, int t2, double d1, double d2, bool draft1, bool draft2, bool draftOutward1, bool draftOutward2, double draftAngle1, double draftAngle2, bool offsetReverse1, bool offsetReverse2, bool translateSurface1, bool translateSurface2, bool normalCut, bool useFeatureScope, bool useAutoSelect, bool assemblyFeatureScope, bool autoSelectComponents, bool propagateToParts, int t0, double startOffset, bool flipStartOffset, bool optimizeGeometry)
        {
            Sketch sketch = TakeSketch();
            double start = t0 == (int)swStartConditions_e.swStartOffset ? startOffset : 0, end = start + (dir ? -d1 : d1);
            if (sketch != null && t1 == (int)swEndConditions_e.swEndCondThroughAll)
            {
                List<double> heights = doc.Features.Where(f => f.Faces != null).SelectMany(f => f.Faces).SelectMany(f => f.Edges)
                    .SelectMany(e => e.Points).Select(p => Vec.Dot(Vec.Sub(p, sketch.Origin), sketch.Normal)).DefaultIfEmpty().ToList();
                (start, end) = (heights.Min(), heights.Max());
            }
            return Sweep("Schnitt-Extrusion", sketch, start, end, true, d1);
        }

        // About the sketch's construction line: a line parallel to it makes a cylinder, one at right angles a plane.
        public Feature FeatureRevolve2(bool singleDirection, bool isSolid, bool isThin, bool isCut, bool reverseDirection, bool bothDirectionsSame, int type1, int type2, double angle1, double angle2, bool offsetReverse1, bool offsetReverse2, double offset1, double offset2, int thinType, double thickness1, double thickness2, bool merge, bool useFeatureScope, bool useAutoSelect)
        {
            // The angles, the thin values and isCut are ignored, so each face is a full turn and
            // nothing is cut away, whereas SolidWorks revolves by the given angles and can cut.
            Sketch sketch = TakeSketch();
            SketchLine axisLine = sketch?.Segments.OfType<SketchLine>().FirstOrDefault(l => l.ConstructionGeometry);
            if (axisLine == null)
                return null;
            double[] origin = axisLine.Start.Model(), axis = Vec.Unit(Vec.Sub(axisLine.End.Model(), origin));
            Feature feature = doc.AddFeature("Rotation", true);
            feature.Faces = new List<Face2>();
            foreach (SketchSegment segment in sketch.Segments.Where(s => !s.ConstructionGeometry))
            {
                List<double[]> samples = segment.Samples();
                double[][] ends = { samples[0], samples[samples.Count - 1] };
                double[] heights = ends.Select(p => Vec.Dot(Vec.Sub(p, origin), axis)).ToArray();
                double[][] feet = heights.Select(h => Vec.Add(origin, Vec.Mul(axis, h))).ToArray();
                double[] radii = { Vec.Length(Vec.Sub(ends[0], feet[0])), Vec.Length(Vec.Sub(ends[1], feet[1])) };
                Face2 face = new Face2 { Kind = 2, Origin = origin, Normal = axis, Radius = radii[0] };
                face.Edges = Enumerable.Range(0, 2).Where(i => radii[i] > 1e-12).Select(i => Edge.Circle(feet[i], axis, radii[i])).ToList();
                if (face.Edges.Count == 0)
                    continue;
                if (segment is SketchLine && Math.Abs(radii[0] - radii[1]) < 1e-9)
                    face.Kind = 1;
                else if (segment is SketchLine && Math.Abs(heights[0] - heights[1]) < 1e-9)
                {
                    face.Kind = 0;
                    face.Origin = feet[0];
                }
                feature.Faces.Add(face);
            }
            return feature;
        }

        // A hole of the size's diameter ("Ø6.6" is 6.6 mm) and that depth at the pick point of the selected plane face.
        public object HoleWizard5(int genericHoleType, int standardIndex, int fastenerTypeIndex, string size, int endType, double diameter, double depth, double length, double value1, double value2, double value3, double value4, double value5, double value6, double value7, double value8, double value9, double value10, double value11, double value12, string customSize, bool option1, bool option2, bool option3, bool option4, bool option5, bool option6)
        {
            (object item, int _, double[] point) = doc.Selection.FirstOrDefault(s => s.Item is Face2 { Kind: 0 });
            if (!(item is Face2 face))
                return null;
            // The hole type, standard, endType and the diameter argument are ignored and only the
            // digits of size set the radius, whereas SolidWorks chooses the hole from its type and
            // standard.
            double radius = double.Parse(new string(size.SkipWhile(c => !char.IsDigit(c)).ToArray()), CultureInfo.InvariantCulture) / 2000;
            double[] start = point ?? face.Origin, axis = Vec.Mul(face.Normal, -1);
            Feature feature = doc.AddFeature("Bohrung", true);
            feature.Faces = new List<Face2>
            {
                new Face2 { Kind = 1, Origin = start, Normal = axis, Radius = radius, Edges = new List<Edge> { Edge.Circle(start, axis, radius), Edge.Circle(Vec.Add(start, Vec.Mul(axis, depth)), axis, radius) } }
            };
            return feature;
        }

        /// <summary>
        /// Only firstValue is used, as an offset along the normal; the three constraint types and
        /// the other values are ignored, whereas SolidWorks builds the plane from the given
        /// constraints.
        /// </summary>
        public object InsertRefPlane(int firstConstraint, double firstValue, int secondConstraint, double secondValue, int thirdConstraint, double thirdValue)
        {
            (double[] origin, double[] normal) = doc.Selection.Select(s => ModelDoc2.PlaneOf(s.Item)).FirstOrDefault(p => p.Normal != null);
            if (normal == null)
                return null;
            Feature plane = doc.AddFeature("Ebene", true);
            plane.Origin = Vec.Add(origin, Vec.Mul(normal, firstValue));
            plane.Normal = normal;
            return plane;
        }

        /// <summary>
        /// Only r1 is kept and no faces are made, whereas SolidWorks rounds the selected edges.
        /// </summary>
        public object FeatureFillet3(int options, double r1, double r2, double rho, int radiusType, int overflowType, int conicRhoType, object radii, object setbackDistances, object pointRadii, object pointDistances, object pointRhos, object distances2, object rhos)
        {
            Feature fillet = Record("Verrundung");
            fillet.Definition = new SimpleFilletFeatureData2 { Radius = r1 };
            return fillet;
        }

        /// <summary>
        /// No copies are made: the selection, count and spacing are only recorded, whereas
        /// SolidWorks adds the patterned geometry.
        /// </summary>
        public object FeatureCircularPattern4(int number, double spacing, bool flipDirection, string directionName, bool geometryPattern, bool equalSpacing, bool varySketch) =>
            Record("Kreismuster", number, spacing);

        public object InsertProtrusionBlend2(bool closed, bool keepTangency, bool forceNonRational, double toleranceFactor, int startMatching, int endMatching, double startLength, double endLength, bool startDirection, bool endDirection, bool thin, double thickness1, double thickness2, int thinType, bool merge, bool useFeatureScope, bool useAutoSelect, int guideInfluence) =>
            Record("Ausformung");

        public object InsertCutBlend(bool closed, bool keepTangency, bool forceNonRational, double toleranceFactor, int startMatching, int endMatching, bool thin, double thickness1, double thickness2, int thinType, bool useFeatureScope, bool useAutoSelect) =>
            Record("Schnitt-Ausformung");

        public object InsertCosmeticThread3(int type, string standard, string size, double diameter, int endType, double length, string callout) =>
            Record("Gewindedarstellung", size, diameter, length);

        // A feature that keeps what is selected, in order, and the values given.
        private Feature Record(string name, params object[] values)
        {
            Feature feature = doc.AddFeature(name, true);
            feature.Inputs = doc.Selected<object>().Concat(values).ToList();
            return feature;
        }

        // The selected sketch (as a feature or a region); an open sketch is closed.
        private Sketch TakeSketch()
        {
            doc.ActiveSketch = null;
            return doc.Selection.Select(s => (s.Item as Feature)?.Sketch ?? (s.Item as SketchRegion)?.Sketch).FirstOrDefault(s => s != null);
        }

        // Walls of the sketch's profile from one height along its normal to another; a boss also gets its two caps.
        private Feature Sweep(string name, Sketch sketch, double from, double to, bool cut, double depth)
        {
            List<SketchSegment> profile = sketch?.Segments.Where(s => !s.ConstructionGeometry).ToList();
            if (profile == null || profile.Count == 0)
                return null;
            double[] normal = sketch.Normal, along = Vec.Mul(normal, to < from ? -1 : 1);
            List<double[]> all = profile.SelectMany(s => s.Samples()).ToList();
            double[] centre = Vec.Mul(all.Aggregate(new double[3], Vec.Add), 1.0 / all.Count);
            Feature feature = doc.AddFeature(name, true);
            feature.Faces = new List<Face2>();
            List<Edge> bottoms = new List<Edge>(), tops = new List<Edge>();
            foreach (SketchSegment segment in profile)
            {
                List<double[]> samples = segment.Samples();
                Edge bottom = EdgeOf(segment, samples, normal, from), top = EdgeOf(segment, samples, normal, to);
                bottoms.Add(bottom);
                tops.Add(top);
                Face2 face = new Face2 { Kind = 2, Origin = bottom.Points[0], Edges = new List<Edge> { bottom, top } };
                if (!(segment is SketchArc { IsCircle: true }))
                    face.Edges.AddRange(new[] { 0, samples.Count - 1 }.Select(i => Edge.Line(bottom.Points[i], top.Points[i])));
                if (segment is SketchLine)
                {
                    double[] side = Vec.Unit(Vec.Cross(Vec.Sub(samples[1], samples[0]), normal));
                    bool outward = Vec.Dot(side, Vec.Sub(samples[0], centre)) >= 0;
                    face.Kind = 0;
                    face.Normal = outward != cut ? side : Vec.Mul(side, -1);
                }
                else if (segment is SketchArc arc)
                {
                    face.Kind = 1;
                    face.Origin = bottom.Centre;
                    face.Normal = normal;
                    face.Radius = arc.Radius;
                }
                feature.Faces.Add(face);
            }
            if (!cut)
            {
                feature.Faces.Add(new Face2 { Kind = 0, Origin = bottoms[0].Points[0], Normal = Vec.Mul(along, -1), Edges = bottoms });
                feature.Faces.Add(new Face2 { Kind = 0, Origin = tops[0].Points[0], Normal = along, Edges = tops });
            }
            doc.Dimensions.Add(new Dimension { Name = "D1@" + feature.Name, SystemValue = depth });
            return feature;
        }

        private static Edge EdgeOf(SketchSegment segment, List<double[]> samples, double[] normal, double height)
        {
            List<double[]> points = samples.Select(p => Vec.Add(p, Vec.Mul(normal, height))).ToList();
            return segment switch
            {
                SketchLine _ => Edge.Line(points[0], points[1]),
                SketchArc arc => new Edge { Identity = 3002, Points = points, Centre = Vec.Add(arc.Centre.Model(), Vec.Mul(normal, height)), Axis = normal, Radius = arc.Radius, Closed = arc.IsCircle },
                _ => new Edge { Identity = 3005, Points = points }
            };
        }
    }

    public class Body2
    {
        internal PartDoc Part;

        public object GetFaces() => Part.Features.Where(f => f.Faces != null).SelectMany(f => f.Faces).ToArray<object>();
    }

    public class Face2 : Entity
    {
        public int Kind; // 0 a plane, 1 a cylinder, 2 neither
        public double[] Origin, Normal; // a plane: a point on it and its outward normal; a cylinder: a point on its axis and the axis
        public double Radius;
        public List<Edge> Edges;

        public Surface GetSurface() => new Surface { Face = this };

        public object GetEdges() => Edges.ToArray<object>();

        public object GetBox()
        {
            List<double[]> points = Edges.SelectMany(e => e.Points).ToList();
            return Enumerable.Range(0, 6).Select(i => i < 3 ? points.Min(p => p[i]) : points.Max(p => p[i - 3])).ToArray();
        }

        // On a plane face the foot of the point when it lies inside the edges, else the nearest point on an edge.
        public object GetClosestPointOn(double x, double y, double z)
        {
            double[] point = { x, y, z };
            if (Kind == 0 && Inside(Project(point)))
                return Project(point);
            return Edges.SelectMany(e => e.Points.Zip(e.Points.Skip(1), (a, b) => Closest(a, b, point)))
                .OrderBy(c => Vec.Length(Vec.Sub(c, point))).First();
        }

        internal double[] Project(double[] point) => Vec.Sub(point, Vec.Mul(Normal, Vec.Dot(Vec.Sub(point, Origin), Normal)));

        // Even-odd count of the edges crossed by a ray in the plane from the point.
        private bool Inside(double[] point)
        {
            (double[] u, double[] v) = Vec.Frame(Normal);
            int crossings = 0;
            foreach (Edge edge in Edges)
                for (int i = 1; i < edge.Points.Count; i++)
                {
                    double[] a = Vec.Sub(edge.Points[i - 1], point), b = Vec.Sub(edge.Points[i], point);
                    double au = Vec.Dot(a, u), av = Vec.Dot(a, v), bu = Vec.Dot(b, u), bv = Vec.Dot(b, v);
                    if ((av > 0) != (bv > 0) && au + (bu - au) * av / (av - bv) > 0)
                        crossings++;
                }
            return crossings % 2 == 1;
        }

        private static double[] Closest(double[] a, double[] b, double[] point)
        {
            double[] ab = Vec.Sub(b, a);
            double length2 = Vec.Dot(ab, ab);
            return Vec.Add(a, Vec.Mul(ab, length2 > 0 ? Math.Clamp(Vec.Dot(Vec.Sub(point, a), ab) / length2, 0, 1) : 0));
        }
    }

    public class Surface
    {
        internal Face2 Face;

        public bool IsPlane() => Face.Kind == 0;

        public bool IsCylinder() => Face.Kind == 1;

        // A point on the axis, the axis direction, the radius.
        public object CylinderParams => IsCylinder() ? Face.Origin.Concat(Face.Normal).Append(Face.Radius).ToArray() : null;

        // Unbounded: on a plane, the foot of the point.
        public object GetClosestPointOn(double x, double y, double z) => IsPlane() ? Face.Project(new[] { x, y, z }) : Face.GetClosestPointOn(x, y, z);
    }

    public class Edge : Entity
    {
        public int Identity; // 3001 a line, 3002 a circle or arc, 3005 another curve
        public List<double[]> Points;
        public double[] Centre, Axis;
        public double Radius;
        public bool Closed;

        internal static Edge Line(double[] start, double[] end) => new Edge { Identity = 3001, Points = new List<double[]> { start, end } };

        internal static Edge Circle(double[] centre, double[] axis, double radius) =>
            new Edge { Identity = 3002, Points = Vec.Circle(centre, axis, radius), Centre = centre, Axis = axis, Radius = radius, Closed = true };

        public object GetCurve() => new Curve { Edge = this };

        public object GetStartVertex() => Closed ? null : new Vertex { Point = Points[0] };

        public object GetEndVertex() => Closed ? null : new Vertex { Point = Points[Points.Count - 1] };
    }

    public class Curve
    {
        internal Edge Edge;

        public bool IsCircle() => Edge.Identity == 3002;

        // The centre, the axis, the radius.
        public object CircleParams => IsCircle() ? Edge.Centre.Concat(Edge.Axis).Append(Edge.Radius).ToArray() : null;

        public int Identity() => Edge.Identity;
    }

    public class Vertex
    {
        internal double[] Point;

        public object GetPoint() => Point;
    }
}
