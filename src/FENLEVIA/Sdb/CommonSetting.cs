/*
 * ScriptableObject assets holding tuning values set in the Unity inspector. CommonSetting covers
 * economy, ads, local push and development flags; GameSetting covers special block cycles, scoring
 * and play limits. GameSetting also carries per-block runtime progress in nextClearedLine, which
 * is not saved with the asset. That progress is copied out through GetSpecialNextClearLine and
 * back in through ResetspecialBlockCycle.
 */
using FENLEVIA.Logic;
using FENLEVIA.Util;
using System.Collections.Generic;
using UnityEngine;

namespace FENLEVIA.Sdb
{
	[CreateAssetMenu(fileName = "CommonSetting", menuName = "BlockMe/CommonSetting", order = 1)]
	public class CommonSetting : ScriptableObject
	{
		public int beginStar;
		public int beginCoin;
		
		[Header("상점 정보")]
		public int[] coins;
		public int changeItemCost;
		public int reviveCoinCost;
		public int[] dailyRewards;
		
		[Header("광고")]
		public Color adDisableButtonColor;
		public Color adDisableTextColor;

		public int adReward;
		public int mpClickReward;
		public int mpCoinPacingMin;
		public int eventAdRewardMultiple;
		public int ingameInsterstitialMinInterval;
		public int coinEventHourInterval;
		
		// 새로 삽입된 항목
		public int interIntervalStartInGame;
		public int interIntervalInGame;

		/// <summary>
		/// Each entry is a delay in days. NotificationManager turns every entry into one reminder,
		/// so an empty array schedules none.
		/// </summary>
		[Header("로컬푸쉬 (일단위)")]
		public int[] localPushDayIntervals;
		
		[Header("개발용")]
		public bool isReset;
		
		// 새로 삽입된 항목
		public int loadingPopupDuration;
	}
	
	[CreateAssetMenu(fileName = "DifficultySetting", menuName = "BlockMe/DifficultySetting", order = 1)]
	public class DifficultySetting : ScriptableObject
	{
		public int test;
	}

	[System.Serializable]
	public class SpecialBlockCycle
	{
		public OnBlockType blockType;
		public RandomLineCycle randomCycle;
	}
	
	[System.Serializable]
	public class RandomLineCycle
	{
		public int[] requireLine;
		public int[] cycleRandMinLine;
		public int[] cycleRandMaxLine;
		
		/// <summary>
		/// Runtime only: NonSerialized keeps it out of the asset, so it starts at 0 and is restored
		/// through GameSetting.ResetspecialBlockCycle.
		/// </summary>
		[System.NonSerialized] public int nextClearedLine;
	}
	
	[System.Serializable]
	public class SpecialBlockCycleDictionary : SerializableDictionary<OnBlockType, RandomLineCycle>
	{
		
	}
	
	[System.Serializable]
	public class GameScoreSetting
	{
		public int[] breakLineScores;
		public int spawnBlockScore;
	}

	[CreateAssetMenu(fileName = "GameSetting", menuName = "BlockMe/GameSetting", order = 1)]
	public class GameSetting : ScriptableObject
	{
		[Header("<< 특수블록 설정 >>")]
		public SpecialBlockCycleDictionary specialBlockCycleDic;
		
		[Header("<< 게임점수 설정 >>")]
		public GameScoreSetting gameScoreSetting;
		
		[Header("<< 게임 플레이 변수 설정 >>")]
		public int endCountingTime;
		public int changeCount;
		
		[Header("<< 별 보상 획득 조건 변수 설정 >>")]
		public int cycleLines;
		public int ontShotLines_star;

		[Header("<< 칭찬 팝업 뜨는 변수 설정 >>")]
		public int oneShotLines_cong;
		public int boomCountMin;

		[Header("<< CHANGE 금지 블럭 IDs >>")]
		public int[] ignoreBlockIDs;
		
		[Header("<< 중복방지 블럭 IDs >>")]
		public int[] ignoreOverlapIDs;
		
		[Header("<< 언락팝업 안뜨는 Ids")]
		public int[] ignoreUnlockIds;
		
		// 새로 삽입된 항목
		public int gaugeMax;

		/// <summary>
		/// An empty map resets every cycle's progress to 0. Otherwise each key of
		/// specialBlockCycleDic must be present, because the indexer throws KeyNotFoundException
		/// for a missing block type; extra keys in the map are ignored.
		/// </summary>
		public void ResetspecialBlockCycle(Dictionary<OnBlockType, int> nextClearedLines)
		{
			if (nextClearedLines.Count == 0)
			{
				foreach (var pair in specialBlockCycleDic)
				{
					pair.Value.nextClearedLine = 0;
				}
			}
			else
			{
				foreach (var pair in specialBlockCycleDic)
				{
					pair.Value.nextClearedLine = nextClearedLines[pair.Key];
				}
			}
		}
		
		/// <summary>
		/// Snapshot of every cycle's progress keyed by block type, in the form
		/// ResetspecialBlockCycle accepts, so the two round-trip.
		/// </summary>
		public Dictionary<OnBlockType, int> GetSpecialNextClearLine()
		{
			Dictionary<OnBlockType, int> dic = new Dictionary<OnBlockType, int>();
			foreach (var pair in specialBlockCycleDic)
			{
				dic.Add(pair.Key, pair.Value.nextClearedLine);
			}
			
			return dic;
		}
	}
}
