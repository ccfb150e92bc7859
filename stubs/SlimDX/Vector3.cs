// Stand-in for the SlimDX assembly, which no registry serves for this platform: the one type the client names.
namespace SlimDX
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
