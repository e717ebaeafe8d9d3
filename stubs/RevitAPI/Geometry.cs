// Stand-in for the Revit API (Revit is the host CAD program, not available here): points and curves.
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(double f, XYZ a) => new XYZ(f * a.X, f * a.Y, f * a.Z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);
    }

    /// <summary>A curve known by its two end points, which is all that the callers read.</summary>
    public abstract class Curve
    {
        readonly XYZ[] endPoints;

        protected Curve(XYZ start, XYZ end) { endPoints = new[] { start, end }; }

        /// <summary>0 gives the start point, 1 the end point.</summary>
        public XYZ get_EndPoint(int index) => endPoints[index];
    }

    public class Line : Curve { public Line(XYZ start, XYZ end) : base(start, end) { } }

    public class Arc : Curve { public Arc(XYZ start, XYZ end) : base(start, end) { } }

    public class Ellipse : Curve { public Ellipse(XYZ start, XYZ end) : base(start, end) { } }

    public class HermiteSpline : Curve { public HermiteSpline(XYZ start, XYZ end) : base(start, end) { } }

    public class NurbSpline : Curve { public NurbSpline(XYZ start, XYZ end) : base(start, end) { } }
}
