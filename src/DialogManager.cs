/*
 * Shown dialogs sit in a list and waiting ones in a first-in, first-out queue. CreateDialog makes
 * the dialog on an inactive object and links it to this manager; Queue shows it at once when
 * nothing is shown and enqueues it otherwise. A closing DialogView calls DialogClosed, which
 * removes it and shows the next queued dialog only once no dialog remains shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RTUI
{
    /// <summary>
    /// Shows one dialog at a time; dialogs queued behind it show in turn as the front one closes.
    /// </summary>
    public class DialogManager
    {
        private readonly List<DialogView> current = new List<DialogView>();
        private readonly Queue<DialogView> queued = new Queue<DialogView>();

        public DialogView Current
        {
            // The front dialog is the first one shown.
            get { return current.Count > 0 ? current[0] : null; }
        }

        public T CreateDialog<T>(string name) where T : DialogView
        {
            var go = new GameObject(name);
            // Stays hidden until Show activates it.
            go.SetActive(false);
            T dialog = go.AddComponent<T>();
            dialog.Manager = this;
            return dialog;
        }

        public void Queue(DialogView dialog)
        {
            if (current.Count == 0)
                Show(dialog);
            else
                queued.Enqueue(dialog);
        }

        public List<DialogView> GetCurrentDialogs()
        {
            // Both getters hand out the live collections, so a caller's changes alter what the
            // manager shows next.
            return current;
        }

        public Queue<DialogView> GetQueuedDialogs()
        {
            return queued;
        }

        internal void DialogClosed(DialogView dialog)
        {
            current.Remove(dialog);
            if (current.Count == 0 && queued.Count > 0)
                Show(queued.Dequeue());
        }

        void Show(DialogView dialog)
        {
            current.Add(dialog);
            dialog.gameObject.SetActive(true);
            Debug.Log("Dialog shown: " + dialog.name);
        }
    }
}
