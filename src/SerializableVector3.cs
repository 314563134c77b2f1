using System;
using UnityEngine;

/// <summary>
/// A field coordinate (x, y and floor z) that can be saved. It converts to and from Vector3 both ways, and two
/// with the same coordinates are equal, so lists of them can be searched with Vector3 values.
/// </summary>
[Serializable]
public struct SerializableVector3
{
	public float x;
	public float y;
	public float z;

	public SerializableVector3(float rX, float rY, float rZ)
	{
		x = rX;
		y = rY;
		z = rZ;
	}

	public static implicit operator Vector3(SerializableVector3 v)
	{
		return new Vector3(v.x, v.y, v.z);
	}

	public static implicit operator SerializableVector3(Vector3 v)
	{
		return new SerializableVector3(v.x, v.y, v.z);
	}
}
