/*
 * Battle-map square that pulses its mask sprite's alpha every frame, takes its world size from
 * sprite pixels and paints deployment-area highlights. When UnMark finds that the current end
 * condition counts this cell as a win cell, it clones the mask sprite once as an overlay in the
 * win color, and that overlay then pulses in step with the mask. The overlay also keeps LateUpdate
 * animating while the mask itself is fully transparent.
 */
using System.Collections.Generic;
using UnityEngine;
using TbsFramework.Cells;
using TbsFramework.Cells.Highlighters;

namespace BattleGame
{
    /// <summary>
    /// 用于自定义单位网格
    /// </summary>
    public class BattleCell : Square
    {
        [Header("Sprite")]
        [Tooltip("网格图片每单位像素数")]
        public float spritePPU = 100;
        [Tooltip("网格图片尺寸")]
        public Vector2 spriteSize;
        [Header("Anim")]
        public SpriteRenderer maskSR;
        public float minAlpha = 0.5f;
        public float flashSpeed = 0f;
        [Header("宝箱")]
        public TreasureBox treasureBox;
        [Header("部署区域高亮")]
        public List<CellHighlighter> MarkAsHearoAreaFn;
        public List<CellHighlighter> MarkAsSoliderAreaFn;
        public List<CellHighlighter> MarkAsAuxiliaryAreaFn;
        
        private SpriteRenderer battleWinSR;
        private Color currentColor;
        /// <summary>
        /// Pulse direction: +1 raises the alpha factor, -1 lowers it, and it flips at either bound.
        /// </summary>
        private float currentFlashSign;
        private float currentFlashValue;
        
        private void Start()
        {
            currentColor = maskSR.color;
            currentFlashSign = 1f;
            currentFlashValue = 0f;
        }

        private void LateUpdate()
        {
            Color maskCol = maskSR.color;

            // With an invisible mask and no win overlay, the animation is skipped and the flash
            // value stays where it was.
            if (maskCol.a <= 0 && battleWinSR == null) return;

            // Only RGB is compared because the alpha in maskSR.color is the scaled value written
            // below; a new RGB, as from a highlighter repaint, is taken as the new base color
            // together with its alpha.
            if (currentColor.r != maskCol.r || currentColor.g != maskCol.g || currentColor.b != maskCol.b)
            {
                currentColor = maskCol;
            }

            currentFlashValue += currentFlashSign * flashSpeed * Time.deltaTime;

            // Example: minAlpha 0.5 and flashSpeed 1, with the value at 0.98 and rising over a
            // 0.05 s frame, gives 1.03, which is clamped to 1, and the sign turns to -1. Starting
            // from 0, the value is clamped up to minAlpha on the first frame.
            if (currentFlashValue <= minAlpha || currentFlashValue >= 1.0f)
            {
                currentFlashSign *= -1;
                currentFlashValue = Mathf.Clamp(currentFlashValue, minAlpha, 1.0f);
            }

            maskCol = currentColor;
            // The base alpha is scaled, so the mask ranges from minAlpha to 1 times the color's
            // own alpha.
            maskCol.a *= currentFlashValue;
            maskSR.color = maskCol;

            if (battleWinSR != null)
            {
                // The overlay uses the database win color rather than the mask color, with the
                // same pulse factor.
                maskCol = MonoSingleton<GameColorDatabase>.Instance.battleWinTargetCell;
                maskCol.a *= currentFlashValue;
                battleWinSR.color = maskCol;
            }
        }

        public override void UnMark()
        {
            base.UnMark();

            // Resetting to 0 makes the next LateUpdate clamp the factor to minAlpha, which
            // restarts the pulse.
            currentFlashValue = 0;

            if (MonoSingleton<GameMain>.Instance.BattleCellManager != null && MonoSingleton<GameMain>.Instance.BattleCellManager.GameEndCondition.IsBattleWinCell(this))
            {
                if (battleWinSR == null)
                {
                    // The overlay is created once per cell and reused on later UnMark calls.
                    battleWinSR = Instantiate(maskSR.gameObject, transform).GetComponent<SpriteRenderer>();

                    // Offsets the copy 0.01 units along -Z so it does not share the mask's depth.
                    battleWinSR.transform.position += Vector3.back * 0.01f;
                }

                battleWinSR.color = MonoSingleton<GameColorDatabase>.Instance.battleWinTargetCell;
            }
        }

        public override Vector3 GetCellDimensions()
        {
            // Example: a 128x128 sprite at 100 PPU gives 1.28 by 1.28 world units; z is 0 after
            // the Vector2 converts to Vector3.
            return spriteSize / spritePPU;
        }

        public override int GetHashCode()
        {
            Vector2 offsetCoord = OffsetCoord;

            // The hash is the truncated sum of the offset coordinates, so (1,2) and (2,1) both
            // give 3 and many cells share a hash.
            return (int)(offsetCoord.x + offsetCoord.y);
        }

        // 部署区域标记：英雄、士兵、辅助单位可放置的格子
        public void MarkAsHearoArea() => MarkAsHearoAreaFn?.ForEach(h => h.Apply(this));
        /// <summary>
        /// Each area mark applies every highlighter in its list to this cell; a null list does
        /// nothing.
        /// </summary>
        public void MarkAsSoliderArea() => MarkAsSoliderAreaFn?.ForEach(h => h.Apply(this));
        public void MarkAsAuxiliaryArea() => MarkAsAuxiliaryAreaFn?.ForEach(h => h.Apply(this));

        public void DestroyTreasureBox()
        {
            // Requires treasureBox to be set; the field is nulled so later checks see no box.
            Destroy(treasureBox.gameObject);
            treasureBox = null;
        }

        private void OnValidate()
        {
            
        }
    }
}
