// Stand-in for the game's API assembly (ModApi): the double and integer vector types (global namespace).
using System;

[Serializable]
public struct Vector2d
{
    public double x;
    public double y;
}

[Serializable]
public struct Vector2i
{
    public int x;
    public int y;
}

[Serializable]
public struct Vector3d
{
    public double x;
    public double y;
    public double z;
}

[Serializable]
public struct Vector3i
{
    public int x;
    public int y;
    public int z;
}

[Serializable]
public struct Vector4d
{
    public double x;
    public double y;
    public double z;
    public double w;
}

[Serializable]
public struct Quaterniond
{
    public double x;
    public double y;
    public double z;
    public double w;
}
