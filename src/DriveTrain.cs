/*
 * Only holds a public Axel reference; it has no behaviour of its own.
 */
using UnityEngine;

public class DriveTrain : MonoBehaviour
{
	public Axel theAxel;
}
