/*
 * The account conflict popup: a signed-in social id belongs to another saved game, and the player
 * keeps the current game (chooseCurrentId) or switches to the other one (chooseNewId_ow_client).
 * A wait node covers the screen while the server resolves the choice. The view stays in the scene
 * for the whole app; both nodes start hidden.
 */
using System;
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class IdentityConflictView : MediatableView, IIdentityConflictView
    {
        public event Action chooseCurrentId;
        public event Action chooseNewId_ow_client;

        public GameObject conflictNode;
        public GameObject waitNode;

        public UILabel titleLabel;
        public UILabel infoLabel;
        public UILabel chooseNewLabel;

        public string titleText
        {
            set { titleLabel.text = value; }
        }

        public string infoText
        {
            set { infoLabel.text = value; }
        }

        public string chooseNewText_S2C
        {
            set { chooseNewLabel.text = value; }
        }

        protected override void Awake()
        {
            NGUITools.SetActive(conflictNode, false);
            NGUITools.SetActive(waitNode, false);
        }

        public void Hide()
        {
            NGUITools.SetActive(conflictNode, false);
        }

        public void ShowConflict()
        {
            NGUITools.SetActive(conflictNode, true);
        }

        public void ShowWaitView()
        {
            NGUITools.SetActive(waitNode, true);
        }

        public void HideWaitView()
        {
            NGUITools.SetActive(waitNode, false);
        }

        public void OnChooseCurrentId()
        {
            if (chooseCurrentId != null)
            {
                chooseCurrentId();
            }
        }

        public void OnChooseNewId()
        {
            if (chooseNewId_ow_client != null)
            {
                chooseNewId_ow_client();
            }
        }
    }
}
