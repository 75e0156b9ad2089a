/*
 * Lends BoomLaser objects from a pool and records each lent one in a live list. It takes them back
 * either at once or after a delay. A delayed return queues the laser and schedules one LatePush
 * call for it.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

using FENLEVIA.Base;
using FENLEVIA.Util;
using FENLEVIA.UI;

namespace FENLEVIA.Logic
{
	public class BoomLaserPool : MPObject
	{
		[SerializeField]
		BoomLaser boomLaserPrefab;

		private ObjectPool<BoomLaser> boomLaserPool;
		private List<BoomLaser> boomLaserLiveList;

		/// <summary>
		/// Each LatePush call takes the oldest queued laser, whichever scheduled call fires.
		/// </summary>
		private Queue<BoomLaser> latePushQueue;

		public BoomLaserPool()
		{
		}

		public override void PreInit()
		{
			base.PreInit();

			// PreInit must run before PopLaser or PushLaser, because it creates the pool and both
			// collections.
			boomLaserPool = new ObjectPool<BoomLaser>(boomLaserPrefab, "BoomLaser", transform);
			boomLaserLiveList = new List<BoomLaser>();

			latePushQueue = new Queue<BoomLaser>();
		}

		public override void Init()
		{
			base.Init();
		}

		public override void Release()
		{
			base.Release();

			// Walks the list backwards because PushLaser removes each entry from boomLaserLiveList
			// during the loop. Lasers waiting for a late push are among them, so those pushes are
			// dropped.
			for (int i = boomLaserLiveList.Count - 1; i >= 0; i--)
				PushLaser(boomLaserLiveList[i]);

			boomLaserLiveList.Clear();
			// Cancels every pending LatePush so none fires after the queue is cleared.
			CancelInvoke("LatePush");
			latePushQueue.Clear();
		}

		public BoomLaser PopLaser()
		{
			var boomLaser = boomLaserPool.Pop();
			boomLaserLiveList.Add(boomLaser);

			return boomLaser;
		}

		public void PushLaser(BoomLaser boomLaser, float delay = 0)
		{
			if (delay > 0)
			{
				Invoke("LatePush", delay);
				latePushQueue.Enqueue(boomLaser);
			}
			else
				PushAndRemoveList(boomLaser);
		}

		private void LatePush()
		{
			// Skips the call when the queue is already empty.
			if (latePushQueue.Count > 0)
			{
				var boomLaser = latePushQueue.Dequeue();
				PushAndRemoveList(boomLaser);
			}
		}

		private void PushAndRemoveList(BoomLaser boomLaser)
		{
			boomLaserPool.Push(boomLaser);
			boomLaserLiveList.Remove(boomLaser);
		}
	}
}
