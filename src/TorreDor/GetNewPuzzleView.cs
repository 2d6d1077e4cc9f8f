/*
 * The popup that shows the puzzle piece the player just got. SetNewPic loads the piece's picture;
 * SetButtonType shows one button (confirm only) or two (confirm and cancel). The button handlers
 * raise onConfirm and onCancel.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class GetNewPuzzleView : WireableView, IGetNewPuzzleView
    {
        public event Action onCancel;
        public event Action onConfirm;

        /// <summary>
        /// Resources folder of the puzzle pictures, named by picture id.
        /// </summary>
        private const string PUZZLE_PIC_PATH = "PuzzlePic/";

        public UITexture picTexture;
        public UILabel picLabel;
        public GameObject confirmButton;
        public GameObject cancelButton;

        public void SetNewPic(int picId)
        {
            picLabel.text = picId.ToString();
            NGUITools.LoadNGUITexture(PUZZLE_PIC_PATH + picId, picTexture);
        }

        public void SetButtonType(bool oneBt)
        {
            NGUITools.SetActive(confirmButton, true);
            NGUITools.SetActive(cancelButton, !oneBt);
        }

        public void OnCancel()
        {
            if (LockUI() && onCancel != null)
            {
                onCancel();
            }
        }

        public void OnConfirm()
        {
            if (LockUI() && onConfirm != null)
            {
                onConfirm();
            }
        }
    }
}
