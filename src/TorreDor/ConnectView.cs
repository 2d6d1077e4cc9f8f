/*
 * Defines the connect prompt. Its setters push text into NGUI labels, writing the title only when
 * that label is assigned. captionLocalizationKey is virtual, so PrefillConnectView supplies a
 * different caption key through the same mediator.
 */
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IConnectView : IMediatableView
    {
        string titleText { set; }

        string captionText { set; }

        string captionLocalizationKey { get; }
    }

    public class ConnectView : MediatableView, IConnectView
    {
        public UILabel titleLabel;
        public UILabel captionLabel;

        public virtual string titleLocalizationKey
        {
            get { return "ui_connect_title"; }
        }

        public virtual string captionLocalizationKey
        {
            get { return "ui_connect_caption"; }
        }
        public string titleText
        {
            set
            {
                if (titleLabel != null)
                {
                    titleLabel.text = value;
                }
                
            }
        }

        public string captionText
        {
            // Unlike the title, the caption is written without a null check, so captionLabel must
            // be assigned.
            set { captionLabel.text = value; }
        }
    }

    public class PrefillConnectView : ConnectView
    {
        public override string captionLocalizationKey
        {
            get { return "ui_connect_prefill"; }
        }
    }
}
