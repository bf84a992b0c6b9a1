/*
 * Plane geometry on segments and axis-aligned rectangles: a segment-crossing test, the
 * intersection of the infinite lines through two segments, projection of a direction onto a line,
 * and nearest-point searches. GetTangentVector and GetNearestXNode both build on GetXNode, so its
 * handling of parallel and axis-aligned lines reaches them too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public struct Line
    {
        public Vector2 m_kNode;
        public Vector2 m_kNode2;

        public Line(Vector2 kNode, Vector2 kNode2)
        {
            m_kNode = kNode;
            m_kNode2 = kNode2;
        }
    }

    public class ShapeHelper
    {
        /// <summary>
        /// Straddle test using the z of 2D cross products. f1 holds when kLine's ends lie on
        /// opposite sides of kLine2 or on it, and f2 is the same test the other way round. f3/f4
        /// reject equal z values, which after f1 can only mean both ends lie on the other line, so
        /// collinear segments never count. Example: (0,0)-(2,2) against (0,2)-(2,0) gives z pairs
        /// 4, -4 and -4, 4, so the result is true.
        /// </summary>
        public static bool BeX(Line kLine, Line kLine2)
        {
            Vector3 w = new Vector3(kLine.m_kNode.x, kLine.m_kNode.y) - new Vector3(kLine2.m_kNode.x, kLine2.m_kNode.y);
            Vector3 v = new Vector3(kLine2.m_kNode2.x, kLine2.m_kNode2.y) - new Vector3(kLine2.m_kNode.x, kLine2.m_kNode.y);
            Vector3 wv = Vector3.Cross(w, v);

            Vector3 m = new Vector3(kLine.m_kNode2.x, kLine.m_kNode2.y) - new Vector3(kLine2.m_kNode.x, kLine2.m_kNode.y);
            Vector3 mv = Vector3.Cross(m, v);

            Vector3 a = new Vector3(kLine2.m_kNode.x, kLine2.m_kNode.y) - new Vector3(kLine.m_kNode.x, kLine.m_kNode.y);
            Vector3 b = new Vector3(kLine.m_kNode2.x, kLine.m_kNode2.y) - new Vector3(kLine.m_kNode.x, kLine.m_kNode.y);
            Vector3 ab = Vector3.Cross(a, b);

            Vector3 n = new Vector3(kLine2.m_kNode2.x, kLine2.m_kNode2.y) - new Vector3(kLine.m_kNode.x, kLine.m_kNode.y);
            Vector3 nb = Vector3.Cross(n, b);

            bool f1 = wv.z * mv.z <= 0;
            bool f2 = ab.z * nb.z <= 0;
            bool f3 = wv.z != mv.z;
            bool f4 = ab.z != nb.z;

            return f1 && f2 && f3 && f4;
        }

        /// <summary>
        /// Solves the two infinite lines through the segments using A = x1 - x2, B = y1 - y2, C =
        /// y2*x1 - x2*y1 and the determinant B2*A1 - B1*A2. Example: (0,0)-(2,2) and (0,2)-(2,0)
        /// give A1 = B1 = -2, C1 = 0, A2 = -2, B2 = 2, C2 = -4, determinant -8, and the point
        /// (1,1).
        /// </summary>
        public static Vector2 GetXNode(Line kLine, Line kLine2)
        {
            Vector2 kXNode = new Vector2();

            float fX1 = kLine.m_kNode.x;
            float fY1 = kLine.m_kNode.y;
            float fX2 = kLine.m_kNode2.x;
            float fY2 = kLine.m_kNode2.y;

            float fParamA1 = fX1 - fX2;
            float fParamB1 = fY1 - fY2;
            float fParamC1 = fY2 * fX1 - fX2 * fY1;

            float fX3 = kLine2.m_kNode.x;
            float fY3 = kLine2.m_kNode.y;
            float fX4 = kLine2.m_kNode2.x;
            float fY4 = kLine2.m_kNode2.y;

            float fParamA2 = fX3 - fX4;
            float fParamB2 = fY3 - fY4;
            float fParamC2 = fY4 * fX3 - fX4 * fY3;

            float fParamB = fParamB2 * fParamA1 - fParamB1 * fParamA2;
            if (fParamB != 0)
            {
                kXNode.x = (fParamC1 * fParamA2 - fParamA1 * fParamC2) / fParamB;
                kXNode.y = (fParamC1 * fParamB2 - fParamC2 * fParamB1) / fParamB;

                // For a vertical or horizontal input line, the exact shared coordinate replaces
                // the computed one, which removes float rounding there; the first line is checked
                // before the second.
                if (fX1 == fX2)
                {
                    kXNode.x = fX2;
                }
                else if (fX3 == fX4)
                {
                    kXNode.x = fX4;
                }

                if (fY1 == fY2)
                {
                    kXNode.y = fY2;
                }
                else if (fY3 == fY4)
                {
                    kXNode.y = fY4;
                }
            }
            else
            {
                // A zero determinant means the lines are parallel or coincident, so kLine's second
                // node comes back in place of an intersection.
                kXNode.x = fX2;
                kXNode.y = fY2;
            }

            return kXNode;
        }

        /// <summary>
        /// Projects the unit direction from the intersection toward kDirectionLine.m_kNode2 onto
        /// the unit tangent along kTangentLine, giving a vector of length at most 1. For example, a
        /// tangent along +x and a direction at 60 degrees give (0.5, 0).
        /// </summary>
        public static Vector2 GetTangentVector(Line kTangentLine, Line kDirectionLine)
        {
            Vector2 kXNode = ShapeHelper.GetXNode(kTangentLine, kDirectionLine);

            Vector2 kTangent = kTangentLine.m_kNode2 - kXNode;
            if (kTangentLine.m_kNode2 == kXNode)
            {
                kTangent = kTangentLine.m_kNode - kXNode;
            }
            kTangent.Normalize();

            Vector2 kDirection = kDirectionLine.m_kNode2 - kXNode;
            kDirection.Normalize();

            float fAngle = Vector2.Dot(kTangent, kDirection);

            Vector2 kResultVector = kTangent * fAngle;
            return kResultVector;
        }

        public static Vector2 GetNearestNode(Vector2 kNode, Rect kRegion)
        {
            List<Vector2> aNode = new List<Vector2>();
            aNode.Add(new Vector2(kRegion.xMin, kRegion.yMin));
            aNode.Add(new Vector2(kRegion.xMin, kRegion.yMax));
            aNode.Add(new Vector2(kRegion.xMax, kRegion.yMin));
            aNode.Add(new Vector2(kRegion.xMax, kRegion.yMax));

            Vector2 kNearestNode = ShapeHelper.GetNearestNode(kNode, aNode);

            return kNearestNode;
        }

        /// <summary>
        /// Linear scan with a strict comparison, so the first of several equally near nodes wins;
        /// an empty list returns (0,0).
        /// </summary>
        public static Vector2 GetNearestNode(Vector2 kNode, List<Vector2> aNode)
        {
            float fMinDistance = float.MaxValue;
            Vector2 kMinNode = new Vector2();

            for (int i = 0; i < aNode.Count; i++)
            {
                float fDistance = Vector2.Distance(kNode, aNode[i]);
                if (fDistance < fMinDistance)
                {
                    fMinDistance = fDistance;
                    kMinNode = aNode[i];
                }
            }

            return kMinNode;
        }

        ///aLine是arrow需要检查是否相交的直线
        ///考虑的是无限直线的情况 所以需要让区域碰撞
        public static Vector2 GetNearestXNode(Line kLine, ICollection<Line> aLine, Rect kRegion)
        {
            float fMinDistance = float.MaxValue;
            Vector2 kMinNode = new Vector2();

            foreach (Line kLineTemp in aLine)
            {
                Vector2 kXNode = ShapeHelper.GetXNode(kLine, kLineTemp);
                if (ShapeHelper.BeInRegion(kXNode, kRegion))
                {
                    // Distances are measured from kLine's second node. A parallel line makes
                    // GetXNode return that node itself, so it wins at distance zero whenever the
                    // node is inside kRegion; (0,0) comes back when no intersection is inside.
                    float fDistance = Vector2.Distance(kLine.m_kNode2, kXNode);
                    if (fDistance < fMinDistance)
                    {
                        fMinDistance = fDistance;
                        kMinNode = kXNode;
                    }
                }
            }

            return kMinNode;
        }

        public static bool BeInRegion(Vector2 kNode, Rect kRegion)
        {
            // All four edges are inclusive, unlike Rect.Contains, which excludes the max edges.
            bool bIsIn = kNode.x <= kRegion.xMax
                && kNode.x >= kRegion.xMin
                && kNode.y <= kRegion.yMax
                && kNode.y >= kRegion.yMin;

            return bIsIn;
        }
    }
}
