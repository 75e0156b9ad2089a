using System;
using UnityEngine;

/// <summary>
/// (x,y) 좌표 두개로 구성된 객체
/// 
/// 
/// </summary>
[System.Serializable]
public struct IntVec2
{
    public int x;
    public int y;

    public IntVec2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// IntVec2의 x,y 좌표가 동일한지 체크하는 오퍼레이터
    /// </summary>
    /// <param name="pos1">IntVec2</param>
    /// <param name="pos2">IntVec2</param>
    /// <returns></returns>
    public static bool operator ==(IntVec2 pos1, IntVec2 pos2)
    {
        // Compares by components only.
        return pos1.x == pos2.x && pos1.y == pos2.y;
    }

    /// <summary>
    /// IntVec2의 x,y 좌표가 다른지 체크하는 오퍼레이터
    /// </summary>
    /// <param name="pos1">IntVec2</param>
    /// <param name="pos2">IntVec2</param>
    /// <returns></returns>
    public static bool operator !=(IntVec2 pos1, IntVec2 pos2)
    {
        return pos1.x != pos2.x || pos1.y != pos2.y;
    }

    /// <summary>
    ///  IntVec2 에 해당하는 x,y 문자열 반환
    /// </summary>
    public override string ToString()
    {
        return $"[IntVec2] X: {x:D}, Y:{y:D} ";
    }

    /// <summary>
    /// Uses ValueType field comparison, which agrees with ==.
    /// </summary>
    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Componentwise. Overflow wraps silently in the default unchecked context.
    /// </summary>
    public static IntVec2 operator -(IntVec2 pos1, IntVec2 pos2)
    {
        return new IntVec2(pos1.x - pos2.x, pos1.y - pos2.y);
    }

    public static IntVec2 operator +(IntVec2 pos1, IntVec2 pos2)
    {
        return new IntVec2(pos1.x + pos2.x, pos1.y + pos2.y);
    }
}
