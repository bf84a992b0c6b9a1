/*
 * Models an axis-aligned rectangle on the ground plane, using world x and z, from a center and
 * half sizes. Setting p_kPlace stores the center and rebuilds the four edge lines that BeCollide
 * uses when it tests a path segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class SceneCollider
	{
		public IdentityType m_kSelfIdentity;
		public List<IdentityType> m_aExcludeObjectType = new List<IdentityType>();

		public Vector2 m_kSemiSize;

		public SceneCollider(IdentityType kSelfIdentity, Vector2 kSemiSize)
		{
			this.m_kSelfIdentity = kSelfIdentity;
			this.m_kSemiSize = kSemiSize;
		}

		private Vector2 m_kPlace;
		public Vector3 p_kPlace
		{
			set
			{
				// Edges are added in the order y-min side, x-max side, y-max side, x-min side.
				// Until this setter runs, m_kPlace is zero and the edge list is empty.
				m_kPlace = new Vector2(value.x, value.z);
				m_aLine.Clear();

				Vector2 kLeftTop = m_kPlace + new Vector2(-m_kSemiSize.x, -m_kSemiSize.y);
				Vector2 kRightTop = m_kPlace + new Vector2(m_kSemiSize.x, -m_kSemiSize.y);
				Line kTopEdge = new Line(kLeftTop, kRightTop);
				m_aLine.Add(kTopEdge);

				kLeftTop = m_kPlace + new Vector2(m_kSemiSize.x, -m_kSemiSize.y);
				kRightTop = m_kPlace + new Vector2(m_kSemiSize.x, m_kSemiSize.y);
				Line kRightEdge = new Line(kLeftTop, kRightTop);
				m_aLine.Add(kRightEdge);

				kLeftTop = m_kPlace + new Vector2(m_kSemiSize.x, m_kSemiSize.y);
				kRightTop = m_kPlace + new Vector2(-m_kSemiSize.x, m_kSemiSize.y);
				Line kBottomEdge = new Line(kLeftTop, kRightTop);
				m_aLine.Add(kBottomEdge);

				kLeftTop = m_kPlace + new Vector2(-m_kSemiSize.x, m_kSemiSize.y);
				kRightTop = m_kPlace + new Vector2(-m_kSemiSize.x, -m_kSemiSize.y);
				Line kLeftEdge = new Line(kLeftTop, kRightTop);
				m_aLine.Add(kLeftEdge);
			}
		}

		/// <summary>
		/// First tests box overlap between this box and a box of kSceneCollider's size centered at
		/// kPlace. With both half sizes (1,1) and this box at (0,0), kPlace (1.5,0) overlaps, while
		/// (2,0) only touches and is not counted.
		/// </summary>
		public bool BeCollide(Vector2 kPlace, SceneCollider kSceneCollider)
		{
			Vector2 kPlace2 = m_kPlace - kPlace;
			float fDifferenceX = this.m_kSemiSize.x + kSceneCollider.m_kSemiSize.x;
			float fDifferenceY = this.m_kSemiSize.y + kSceneCollider.m_kSemiSize.y;
			if (Math.Abs(kPlace2.x) < fDifferenceX && Math.Abs(kPlace2.y) < fDifferenceY)
			{
				return true;
			}

			// Next tests the segment from kPlace to the other collider's stored center against
			// this box's edges. This catches a move whose path passes through the box even though
			// its end does not overlap.
			Line kLine = new Line(kPlace, kSceneCollider.m_kPlace);
			foreach(Line kEdge in this.m_aLine)
			{
				var bx = ShapeHelper.BeX(kLine, kEdge);
				if(bx)
				{
					return true;
				}
			}
			return false;
		}

		private List<Line> m_aLine = new List<Line>();
	}
}
