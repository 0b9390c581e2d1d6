// Stand-in for the game's API assembly (ModApi): the double and integer vector types (global namespace).
using System;

[Serializable]
public struct Vector2d
{
    public double x;
    public double y;

    public Vector2d(double x, double y) { this.x = x; this.y = y; }
}

[Serializable]
public struct Vector2i
{
    public int x;
    public int y;

    public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

[Serializable]
public struct Vector3d
{
    public double x;
    public double y;
    public double z;

    public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
}

[Serializable]
public struct Vector3i
{
    public int x;
    public int y;
    public int z;

    public Vector3i(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
}

[Serializable]
public struct Vector4d
{
    public double x;
    public double y;
    public double z;
    public double w;

    public Vector4d(double x, double y, double z, double w) { this.x = x; this.y = y; this.z = z; this.w = w; }
}

[Serializable]
public struct Quaterniond
{
    public double x;
    public double y;
    public double z;
    public double w;

    public Quaterniond(double x, double y, double z, double w) { this.x = x; this.y = y; this.z = z; this.w = w; }
}
