/*
 * Orders CmpNode objects by z position truncated to int, so z values of 3.2 and 3.9 compare equal.
 */
using UnityEngine;
using System.Collections;

public class SortNodesZpos : IComparer
{
	static int zA;
	static int zB;
    int IComparer.Compare(object A, object B)
	{
		zB = (int)((CmpNode)B).transform.position.z;
		zA = (int)((CmpNode)A).transform.position.z;
		if (zA > zB) return 1;
		if (zA < zB) return -1;
		return 0;
	}
}
