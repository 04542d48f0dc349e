// Stand-in for the grid library's GridPoint2: an integer point (X, Y) of a 2D grid, compared by value.
using System;

namespace Gamelogic.Grids2
{
    [Serializable]
    public struct GridPoint2 : IEquatable<GridPoint2>
    {
        public int X;
        public int Y;

        public GridPoint2(int x, int y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(GridPoint2 other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is GridPoint2 && Equals((GridPoint2)obj);
        }

        public override int GetHashCode()
        {
            return X * 397 ^ Y;
        }

        public static bool operator ==(GridPoint2 a, GridPoint2 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GridPoint2 a, GridPoint2 b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
