/*
 * Groups a cannon kind, two Vector3 positions and an integer kind into one value; the constructor
 * copies each argument into its field.
 */
using UnityEngine;
using ZennoVia;

public struct BloodStruct
{
	public EnumList.CANNON_KIND bloodType;
	public Vector3 upPos;
	public Vector3 position;
	public int bloodKind;

	public BloodStruct(EnumList.CANNON_KIND tmpBloodType, Vector3 tmpUpPos, Vector3 tmpPosition,int tmpKind)
	{
		bloodType = tmpBloodType;
		upPos = tmpUpPos;
		position = tmpPosition;
		bloodKind = tmpKind;
	}
}
