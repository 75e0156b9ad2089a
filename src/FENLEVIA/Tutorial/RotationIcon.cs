/*
 * Shows an icon spinning without end at a given world position, and hides it on init and release.
 */
using UnityEngine;
using FENLEVIA.Base;
using FENLEVIA.Sdb;
using DG.Tweening;

namespace FENLEVIA.Tutorial
{
    public class RotationIcon : MPObject
    {
        public override void Init()
        {
            base.Init();
            gameObject.SetActive(false);
        }

        public override void Release()
        {
            base.Release();
            transform.DOKill();
            gameObject.SetActive(false);
        }

        public void PlayRotationIcon(Vector2 spawnPos)
        {
            gameObject.SetActive(true);
            transform.position = spawnPos;
            // One full clockwise turn every 3 seconds at even speed, restarting forever until
            // Release kills the tween.
            transform.DORotate(new Vector3(0, 0, -360), 3, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        }
    }
}
