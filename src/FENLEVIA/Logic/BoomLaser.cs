/*
 * Shows a tinted laser bar for a bomb blast. PreInit caches the Image and the particle main
 * module. InitBoomLaser orients and hides the bar, tints it with the shape's skin colour at half
 * alpha and places it. ShowBoomLaser then reveals it collapsed, snaps it open, emits particles and
 * tweens it shut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FENLEVIA.Util;

namespace FENLEVIA.Logic
{
    [RequireComponent(typeof(Image))]
    public class BoomLaser : FENLEVIA.Base.MPObject
    {
        [SerializeField] private ParticleSystem ps;
        private Image bg;
        private ParticleSystem.MainModule module;

        public override void PreInit()
        {
            base.PreInit();
            bg = GetComponent<Image>();
            module = ps.main;
        }

        public void InitBoomLaser(LaserDir dir, int shapeID, Vector2 localPos)
        {
            base.Init();
            transform.rotation = Quaternion.identity;

            // Width keeps the reset rotation, and Height rotates the bar -90 degrees about z.
            if (dir == LaserDir.Height)
            {
                transform.rotation = Quaternion.Euler(0, 0, -90);
            }

            gameObject.SetActive(false);
            // shapeID indexes ShapeColors, so it must be within that array's range.
            Color c = Singleton<SkinManager>.Instance.skinData.ShapeColors[shapeID];
            bg.color = new Color(c.r, c.g, c.b, 0.5f);

            transform.localPosition = localPos;
        }

        public IEnumerator ShowBoomLaser(float laserDelay, float particleDelay)
        {
            gameObject.SetActive(true);
            // The bar starts at zero height, so it shows only after laserDelay, when its scale
            // snaps to full.
            transform.localScale = new Vector3(1, 0, 1);
            yield return new WaitForSeconds(laserDelay);
            transform.localScale = Vector3.one;
            yield return new WaitForSeconds(particleDelay);
            ps.Emit(50);
            yield return new WaitForSeconds(0.4f);
            // This tweens the height back to zero over 0.3 s but leaves the object active, and the
            // coroutine does not wait for the tween.
            transform.DOScale(new Vector3(1, 0, 1), 0.3f).SetEase(Ease.InSine);

        }
    }
}
