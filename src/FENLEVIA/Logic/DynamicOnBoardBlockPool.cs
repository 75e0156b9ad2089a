/*
 * Recycles OnBoardBlock instances for the board through one ObjectPool per block type, keyed by
 * OnBlockType in blockPoolDic. PreInitDynamicBlockpool must run before any other method, because
 * it builds the pools and the blockList that records every block GetBlock hands out. PushBlock
 * resets a block and returns it to the pool matching its blockType, while ReleaseDynamicBlockPool
 * returns every block still on record at once.
 */
using System.Collections.Generic;
using DG.Tweening;
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA.Logic
{
    public class DynamicOnBoardBlockPool : MonoBehaviour
    {
        [SerializeField]
        private OnBoardBlock normalBlockPrefab;
        [SerializeField]
        private OnBoardBlock boomBlockPrefab;
        [SerializeField]
        private OnBoardBlock layerBlockPrefab;
        [SerializeField]
        private OnBoardBlock _boomRangeBlockPrefab;

        /// <summary>
        /// Maps the four supported types to their pools; GetBlock and PushBlock both look up
        /// through it.
        /// </summary>
        private Dictionary<OnBlockType, ObjectPool<OnBoardBlock>> blockPoolDic;

        private ObjectPool<OnBoardBlock> normalBlockPool;
        private ObjectPool<OnBoardBlock> boomBlockPool;
        private ObjectPool<OnBoardBlock> layer2BlockPool;
        private ObjectPool<OnBoardBlock> _boomRangeBlockPool;
        /// <summary>
        /// Blocks currently out of the pools, so a full release can reclaim ones never pushed back.
        /// </summary>
        private List<OnBoardBlock> blockList;


        /// <summary>
        /// BlockPool 초기 생성
        /// </summary>
        public void PreInitDynamicBlockpool()
        {
            blockPoolDic = new Dictionary<OnBlockType, ObjectPool<OnBoardBlock>>();
            normalBlockPool = new ObjectPool<OnBoardBlock>(normalBlockPrefab, "NormalBlock", transform, 100, 10, false, false);
            boomBlockPool = new ObjectPool<OnBoardBlock>(boomBlockPrefab, "BoomBlock", transform, 10, 10, false, false);
            layer2BlockPool = new ObjectPool<OnBoardBlock>(layerBlockPrefab, "layerBlock", transform, 10, 10, false, false);
            _boomRangeBlockPool = new ObjectPool<OnBoardBlock>(_boomRangeBlockPrefab, "BoomRangeBlock", transform, 10, 10, false, false);

            blockPoolDic.Add(OnBlockType.NormalBlock, normalBlockPool);
            blockPoolDic.Add(OnBlockType.BoomBlock, boomBlockPool);
            blockPoolDic.Add(OnBlockType.LayerBlock2, layer2BlockPool);
            blockPoolDic.Add(OnBlockType.BoomRangeBlock,_boomRangeBlockPool);
            blockList = new List<OnBoardBlock>();
        }

        public void ReleaseDynamicBlockPool()
        {
            if (blockList.Count == 0)
            {
                return;
            }
            for (int i = 0; i < blockList.Count; i++)
            {
                // listRemove false keeps the list intact while it is indexed; removing inside the
                // loop would shift entries and skip every other block. The list is cleared in one
                // step afterwards.
                PushBlock(blockList[i],false);
            }
            blockList.Clear();
        }

        /// <summary>
        /// Pool에서 블락을 뽑아옴.
        /// </summary>
        public OnBoardBlock GetBlock(OnBlockType bt)
        {
            // None yields null without a lookup; a type outside the four registered keys throws
            // KeyNotFoundException.
            if (bt == OnBlockType.None)
            {
                return null;
            }
            OnBoardBlock block = blockPoolDic[bt].Pop();
            // Stamping the type here is what lets PushBlock later find the right pool.
            block.blockType = bt;
            blockList.Add(block);
            return block;
        }

        /// <summary>
        /// Pool에 다시 넣음.
        /// </summary>
        public void PushBlock(OnBoardBlock block, bool listRemove = true)
        {
            if (block == null)
                return;
            
            // Tweens are killed and the block reparented under the pool before ReleaseBlock, so no
            // animation keeps moving it once stored.
            block.transform.DOKill();
            block.transform.SetParent(transform);
            block.transform.rotation = new Quaternion(0,0,0,0);
            block.ReleaseBlock();
            blockPoolDic[block.blockType].Push(block);
            // ReleaseDynamicBlockPool passes false and clears the list itself.
            if (listRemove) blockList.Remove(block);
        }
    }
}
