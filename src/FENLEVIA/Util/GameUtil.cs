/*
 * Static helpers for layout, grid arrays, colors, tweens and screen checks. Some convert between a
 * bool[width,height] grid and the row-based ArrayLayout that the inspector edits.
 * IsSpawnSpecialBlock is the only helper that changes its argument: it moves the cycle's
 * nextClearedLine forward each time it returns true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using FENLEVIA.Sdb;
using UnityEngine;
using UnityEngine.UI;
namespace FENLEVIA.Util
{
    public static class GameUtil
    {
        public static float GetDivideStartPos(float targetSize, float targetMargin, float totalCnt, bool isFirstMinus = true)
        {
            // Gives the first position of totalCnt items spaced size+margin apart around 0. For
            // example, size 100, margin 20 and count 5 give -(50+10)*4 = -240, so the items sit at
            // -240, -120, 0, 120, 240.
            return (isFirstMinus ? -1 : 1) * ((targetSize / 2) + (targetMargin / 2)) * (totalCnt - 1);
        }
        public static float GetVector2Distance(Vector2 a, Vector2 b)
        {
            // Returns the squared distance, since taking absolute values does not change
            // sqrMagnitude. For example, (0,0) and (3,4) give 25, not 5.
            return (new Vector2(Mathf.Abs(a.x - b.x), Mathf.Abs(a.y - b.y))).sqrMagnitude;
        }

        public static int GetNormalizedWidth()
        {
            // Width scaled to a 1920 height: a 1080x1920 screen gives 0.5625*1920 = 1080.
            return (int)((Screen.width / (float)Screen.height) * 1920f);
        }

        public static int GetNormalizedHeight()
        {
            return (int)((Screen.height / (float)Screen.width) * 1080f);
        }

        public static bool IsSpawnSpecialBlock(RandomLineCycle randCycle, int clearedLine)
        {
            int curCycleIndex = -1;
            // Finds the last requireLine threshold at or below clearedLine, which assumes the
            // thresholds ascend. For example, with {0,10,30} and 12 cleared lines it picks index
            // 1. With fewer lines than the first threshold it returns false.
            for (int i = 0; i < randCycle.requireLine.Length; i++)
            {
                if (clearedLine < randCycle.requireLine[i])
                {
                    if (i == 0) return false;

                    curCycleIndex = i - 1;
                    break;
                }
                else
                {
                    curCycleIndex = i;
                }
            }

            if (clearedLine < randCycle.nextClearedLine)
            {
                return false;
            }
            else
            {
                // Random.Range with ints excludes the max, so the +1 makes cycleRandMaxLine
                // reachable. For example, with min 3, max 5 and 12 lines, the next spawn is at 15
                // to 17.
                randCycle.nextClearedLine = clearedLine +
                                            UnityEngine.Random.Range(randCycle.cycleRandMinLine[curCycleIndex],
                                                randCycle.cycleRandMaxLine[curCycleIndex] + 1);
                return true;
            }
        }

        /// <summary>
        /// 두 차원 배열을 시계 방향으로 90도 회전시킴
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="array">회전시킬 2차원 배열</param>
        /// <returns></returns>
        public static T[,] RotateToRightArray<T>(T[,] array)
        {
            IntVec2 origin_size = new IntVec2(array.GetLength(0), array.GetLength(1));
            IntVec2 rotate_size = new IntVec2(origin_size.y, origin_size.x);
            T[,] rotate_array = new T[rotate_size.x, rotate_size.y];
            for (int y = 0; y < rotate_size.y; ++y)
                for (int x = 0; x < rotate_size.x; ++x)
                    rotate_array[x, y] = array[y, (origin_size.y - 1) - x];
            return rotate_array;
        }

        public static Color HexToColor(string hex)
        {
            // The string needs at least six hex digits after the prefixes are removed. With
            // exactly eight, the last pair is alpha; for example, "#FF8000" gives r=255, g=128,
            // b=0, a=255.
            hex = hex.Replace ("0x", "");
            hex = hex.Replace ("#", "");
             
            byte a = 255;   // 알파 채널은 기본값으로 255 설정
            byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            if (hex.Length == 8) {
                a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
            }
             
            return new Color32(r, g, b, a);
        }

        /// <summary>
        /// 트윈 관련 함수를 종료시키는 함수
        /// </summary>
        /// <param name="target"></param>
        public static void DoTweenStop(Component target)
        {
            // Completing first moves tweens to their end values before the kill, so the target
            // never stays halfway.
            target.DOComplete();
            target.DOKill(true);
        }

        public static ArrayLayout BoolArrayToArrLayout(bool[,] boolArr)
        {
            var size = new IntVec2(boolArr.GetLength(0), boolArr.GetLength(1));
            ArrayLayout arrLayout = new ArrayLayout();
            arrLayout.rows = new ArrayLayout.rowData[size.y];

            for (int i = 0; i < size.y; ++i)
            {
                // The first index of boolArr is x (the column) and the second is y (the row). A
                // [3,2] array becomes 2 rows of 3.
                arrLayout.rows[i].row = new bool[size.x];
                for (int j = 0; j < size.x; ++j)
                    arrLayout.rows[i].row[j] = boolArr[j, i];
            }

            arrLayout.width = size.x;
            arrLayout.height = size.y;

            return arrLayout;
        }

        public static bool[,] ArrLayoutToBoolArray(ArrayLayout arrLayout)
        {
            // The inverse of BoolArrayToArrLayout: width and height restore the [x,y] dimensions.
            bool[,] boolArr = new bool[arrLayout.width, arrLayout.height];

            for (int i = 0; i < arrLayout.height; ++i)
            {
                for (int j = 0; j < arrLayout.width; ++j)
                {
                    boolArr[j, i] = arrLayout.rows[i].row[j];
                }
            }

            return boolArr;
        }

        public static List<T> GetDistinctValues<T>(List<T> list)
        {
            List<T> newList = new List<T>();
            for (int i = 0; i < list.Count; ++i)
            {
                // Keeps the first occurrence of each value, in input order, using default
                // equality. Contains makes this quadratic in the list length.
                if (newList.Contains(list[i])) continue;
                newList.Add(list[i]);
            }

            return newList;
        }

        public static T[] Arr2DTo1D<T>(T[,] array2D)
        {
            T[] array1D = new T[(array2D.GetLength(0)) * (array2D.GetLength(1))];
            return array1D;
        }

        public static float GetScaleMatch()
        {
            // 0.5625 is 9/16: 1080x1920 gives exactly 0.5625 and so returns 1, while 1125x2436
            // gives about 0.46 and returns 0.
            return (float) Screen.width / Screen.height >= 0.5625f ? 1 : 0;
        }

        public static bool IsIphoneX()
        {
            // Matches only that exact portrait pixel size; the landscape orientation returns
            // false.
            return Screen.width == 1125 && Screen.height == 2436;
        }
    }
}
