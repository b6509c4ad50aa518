/*
 * Gives faces of the same shape the same random colour, so matching faces stand out. A face is
 * keyed by its number of edges and its perimeter rounded to two decimals. Each new key gets a
 * random named colour, and the instance then keeps that key-to-colour mapping. It works on
 * single-face meshes, on single-face Breps and directly on Brep faces.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;

namespace RhinoPolyhedra.Helpers
{
    class ColorMap
    {
        /// <summary>
        /// Equality allows a perimeter difference below 0.01. The hash uses the stored rounded
        /// value, so keys built from perimeters rounded the same way land in the same bucket.
        /// </summary>
        class FaceColor : Tuple<int, double>
        {
            const double TOLERANCE = 0.01;

            public FaceColor(int count, double length) : base (count, length)
            {
            }

            int Count => Item1;
            double Length => Item2;

            public override bool Equals(object obj)
            {
                if (obj is FaceColor that)
                {
                    if (Count == that.Count && Math.Abs(Length - that.Length) < TOLERANCE)
                        return true;
                }
                return false;
            }

            public override int GetHashCode()
            {
                return Count.GetHashCode()
                    ^ Length.GetHashCode();
            }

            public override string ToString()
            {
                return $"{Count}, {Length}";
            }
        }

        const int DIGITS = 2;

        readonly Random m_rnd;
        readonly Dictionary<FaceColor, Color> m_map;
        static List<Color> g_colors;
        public ColorMap()
        {
            // Seeding from a new GUID's hash gives each ColorMap its own random sequence.
            m_rnd = new Random(Guid.NewGuid().GetHashCode());
            m_map = new Dictionary<FaceColor, Color>();
            // Keeps the named colours that are neither system colours nor transparent.
            g_colors = Enum.GetValues(typeof(KnownColor)).Cast<KnownColor>().Select(Color.FromKnownColor).Where(c => !c.IsSystemColor && c != Color.Transparent).ToList();
        }

        public Color GetColor(Mesh mesh)
        {
            Color color = Color.Black;
            if (mesh is Mesh input)
            {
                // Only a single face or a single n-gon counts as one face. Any other mesh returns
                // black and adds nothing to the map.
                if (input.Faces.Count == 1 || input.Ngons.Count == 1)
                {
                    double length = 0.0;
                    for (int p = 0; p < input.TopologyEdges.Count; p++)
                    {
                        // For a single face, the topology edges make up its boundary, so the sum
                        // is the perimeter. For example, a unit square gives the key (4, 4.00).
                        length += input.TopologyEdges.EdgeLine(p).Length;
                    }
                    FaceColor fc = new FaceColor(input.TopologyEdges.Count, Math.Round(length, DIGITS));
                    if (!m_map.TryGetValue(fc, out color))
                    {
                        color = GetRandomKnownColor();
                        m_map.Add(fc, color);
                    }
                }
            }
            return color;
        }

        public Color GetColor(Brep brep)
        {
            Color color = Color.Black;
            if (brep is Brep input)
            {
                if (input.Faces.Count == 1)
                {
                    BrepLoop outer = input.Faces[0].OuterLoop;
                    Curve curve = (outer)?.To3dCurve();
                    if (curve != null)
                    {
                        double length = curve.GetLength();
                        // The key uses the outer loop's trim count as the edge count and the
                        // joined 3D loop curve's length as the perimeter.
                        FaceColor fc = new FaceColor(outer.Trims.Count, Math.Round(length, DIGITS));
                        if (!m_map.TryGetValue(fc, out color))
                        {
                            color = GetRandomKnownColor();
                            m_map.Add(fc, color);
                        }
                    }
                }
            }
            return color;
        }

        public bool SetBrepFaceColor(BrepFace face)
        {
            bool rc = false;
            if (face is BrepFace input)
            {
                BrepLoop outer = input.OuterLoop;
                Curve curve = (outer)?.To3dCurve();
                if (curve != null)
                {
                    double length = curve.GetLength();
                    FaceColor fc = new FaceColor(outer.Trims.Count, Math.Round(length, DIGITS));
                    if (m_map.TryGetValue(fc, out Color color))
                    {
                        input.PerFaceColor = color;
                    }
                    else
                    {
                        color = GetRandomKnownColor();
                        m_map.Add(fc, color);
                        input.PerFaceColor = color;
                    }
                }
                // Reports whether the face now has a colour; if the outer loop gives no curve,
                // this reflects whatever colour the face already had.
                rc = !input.PerFaceColor.IsEmpty;
            }
            return rc;
        }

        Color GetRandomKnownColor()
        {
            return g_colors[m_rnd.Next(0, g_colors.Count)];
        }
    }
}
