// Stand-in for DOTween's DOTweenAnimation component (DG.Tweening): one scale tween on its own transform, described by its fields,
// kept after it ends so that it can be rewound and restarted.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public Vector3 endValueV3 = Vector3.one;
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay = true;

        Tween tween;

        void Start()
        {
            if (tween == null)
            {
                Create();
                tween.playing = autoPlay;
            }
        }

        public void DORewind()
        {
            tween?.Rewind();
        }

        public void DORestart(bool fromHere = false)
        {
            if (tween == null || !tween.active)
            {
                Create();
            }
            tween.Rewind();
            tween.playing = true;
        }

        void Create()
        {
            tween = transform.DOScale(endValueV3, duration);
            tween.SetEase(easeType).SetDelay(delay).SetLoops(loops, loopType);
            tween.autoKill = false;
        }
    }
}
