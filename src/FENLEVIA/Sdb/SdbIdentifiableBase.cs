using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA.Sdb
{
	// SDB 인터페이스 #부가적인 정보제공
	public abstract class SdbIdentifiableBase : ScriptableObject
	{
	}
}
