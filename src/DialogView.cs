using System;
using UnityEngine;

namespace RTUI
{
    /// <summary>
    /// Base of every dialog; its DialogManager shows it and shows the next one when it closes.
    /// </summary>
    public class DialogView : MonoBehaviour
    {
        public event Action OnClose;
        internal DialogManager Manager;

        public virtual void Close()
        {
            if (OnClose != null)
                OnClose();
            Manager.DialogClosed(this);
            Destroy(gameObject);
        }
    }
}
