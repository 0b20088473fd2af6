/*
 * Holds a search node's position, open/closed marks, g/h/f costs and parent; instances order by
 * fValue, with null sorting first.
 */
using UnityEngine;

public class Node : System.IComparable<Node>
{
	public Vector3 position;
	public bool closed = false, open = false;
	public float hValue, gValue, fValue;
	public Node parent;

	public int CompareTo(Node otherNode)
	{		
		if (otherNode == null)
			return 1;
		else
			return fValue.CompareTo(otherNode.fValue);
	}
}
