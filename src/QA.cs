/*
 * Only holds an inspector-assigned list of transforms; it has no behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class QA : MonoBehaviour
{
	public Transform[] objects;
}
