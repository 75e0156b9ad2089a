/*
 * Pools board particle systems by type and returns each one to its pool after it plays.
 * FireParticle takes a particle from its type's pool, places and plays it, queues its info, and
 * schedules CollectParticle after the particle's maximum start lifetime. CollectParticle dequeues
 * the oldest info and pushes that particle back. InitBoardParticlePool must run first, since it
 * creates the dictionary and the queue.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using FENLEVIA.Util;

namespace FENLEVIA.Logic
{
    public class ParticleInfo
    {
        public ParticleSystem ps;
        public BoardParticleType psType;
    }

    public class BoardParticlePool : Singleton<BoardParticlePool>
    {
        [SerializeField] private ParticleSystem boomParticle;
        [SerializeField] private ParticleSystem layer2Particle;
        [SerializeField] private ParticleSystem normalParticle;

        [SerializeField] private ParticleSystem _boomRangeParticle;

        private Dictionary<BoardParticleType, ObjectPool<ParticleSystem>> particlePoolDic;

        private Queue<ParticleInfo> endParticleQueue;
        public void InitBoardParticlePool()
        {
            particlePoolDic = new Dictionary<BoardParticleType, ObjectPool<ParticleSystem>>();
            // Only Boom_Effect and Layer2_Effect get pools, so FireParticle with any other type
            // throws KeyNotFoundException.
            particlePoolDic.Add(BoardParticleType.Boom_Effect, new ObjectPool<ParticleSystem>(boomParticle, "boom", transform, 10));
            particlePoolDic.Add(BoardParticleType.Layer2_Effect, new ObjectPool<ParticleSystem>(layer2Particle, "layer2", transform, 20));

            endParticleQueue = new Queue<ParticleInfo>();
        }

        public void FireParticle(BoardParticleType particleType, Vector2 spawnPos, int shapeID = -1)
        {
            ParticleSystem newParticle = particlePoolDic[particleType].Pop(true);
            newParticle.transform.position = spawnPos;

            newParticle.Play();

            ParticleInfo info = new ParticleInfo();
            info.ps = newParticle;
            info.psType = particleType;

            endParticleQueue.Enqueue(info);

            // Invoke by name waits the constant max of startLifetime; for example, 1.5 means the
            // particle is collected 1.5 s after it plays.
            Invoke("CollectParticle", newParticle.main.startLifetime.constantMax);
        }

        private void CollectParticle() //파티클 이펙트 회수
        {
            // The queue is FIFO, so each call returns the particle queued earliest, whichever
            // FireParticle call scheduled it.
            ParticleInfo target = endParticleQueue.Dequeue();

            particlePoolDic[target.psType].Push(target.ps);
        }
    }
}
