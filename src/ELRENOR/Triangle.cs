/*
 * A three-vertex polygon built from vertices given in order, which can find where each vertex sits
 * in a shared point array and record those positions in A, B and C.
 */
using UnityEngine;

namespace ELRENOR
{
    public class Triangle : Polygon
    {
        public int A;
        public int B;
        public int C;
        public Triangle(Vector2 p0, Vector2 p1, Vector2 p2)     // constructor, give it 3 geometry points to make a triangle
        {
            Points = new Vector2[3];      // create array of size 3
            Points[0] = p0;               // set triangle vertices
            Points[1] = p1;
            Points[2] = p2;
        }

        /// <summary>
        /// Matches each entry of points against the three vertices with Unity's Vector2 ==, which
        /// treats very close points as equal. The else-if chain lets an entry count for at most one
        /// vertex, and a vertex seen again before completion keeps its latest index. The method
        /// returns true as soon as all three are found: for {p2, p0, p1}, C=0, A=1, B=2 and true at
        /// i=2. On false, unmatched fields keep their old values.
        /// </summary>
        public bool SetIndices(Vector2[] points)
        {
            bool hasA = false;
            bool hasB = false;
            bool hasC = false;

            for (int i = 0; i < points.Length; i++)
            {
                if (points[i] == Points[0])
                {
                    A = i;
                    hasA = true;
                }
                else if (points[i] == Points[1])
                {
                    B = i;
                    hasB = true;
                }
                else if (points[i] == Points[2])
                {
                    C = i;
                    hasC = true;
                }

                if (hasA && hasB && hasC)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
