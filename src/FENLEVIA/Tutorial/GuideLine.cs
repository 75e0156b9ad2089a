/*
 * A MonoBehaviour whose Start and Update hooks do nothing at all.
 */
using UnityEngine;

namespace FENLEVIA.Tutorial
{ 
public class GuideLine : MonoBehaviour
{
	void Start () {
		
	}
	
	void Update () {
		
	}
}
}
