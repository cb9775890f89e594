/*
 * Controls the lobby's high-roller entry button. It shows the button only when the "HighRoller"
 * experiment value is above zero and the user's last bundle config has a high-roller entry, and
 * tints it blue once an unlock resource exists. Each credit change records an unlock resource for
 * every config whose credit amount the balance reaches. A click either explains the credit
 * requirement or plays a transition prefab, then three seconds later asks the lobby behaviour to
 * load the matching slot.
 */
using Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HighRollerLobbyLogic : MonoBehaviour
{
        public tk2dUIItem HighRollerButton;
        public Transform TransitionParent;
        public GameObject MapContent;

        /// <summary>
        /// Blocks repeated clicks from starting several transitions; it is cleared again in
        /// EndHighRollerTransition.
        /// </summary>
        private bool TransitioningToHighRoller;

        private UILogic UI
        {
                get;
                set;
        }

        private LobbyBaseBehaviour Lobby
        {
                get;
                set;
        }

        private void Start()
        {
                this.UI = FindObjectOfType<UILogic>();
                this.Lobby = base.GetComponent<LobbyBaseBehaviour>();

                if (UserManager.Instance.GetExperiment("HighRoller") > 0)
                {
                        // Only the first high-roller config decides visibility, the click check
                        // and the slot loaded; later configs matter only for credit unlocking.
                        HighRollerConfig highRoller = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();

                        bool hasHighRoller = highRoller != null;

                        this.HighRollerButton.gameObject.SetActive(hasHighRoller);
                        // A stored unlock key means the credit threshold was already reached, so
                        // the button starts blue.
                        if (highRoller != null && UserManager.Instance.User.Resources.ContainsKey(highRoller.GetUnlockKey()))
                        {
                                this.HighRollerButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_blue");
                        }
                }
                else
                {
                        this.HighRollerButton.gameObject.SetActive(false);
                }
                
                HighRollerButton.OnClick += HighRollerButton_OnClick;                
                // This subscription drives unlocking while the lobby exists; OnDestroy removes
                // both handlers.
                UserManager.Instance.User.OnCreditsChanged += User_OnCreditsChanged;   
        }

        void OnDestroy()
        {
                HighRollerButton.OnClick -= HighRollerButton_OnClick;                
                UserManager.Instance.User.OnCreditsChanged -= User_OnCreditsChanged;           
        }
        
        /// <summary>
        /// The balance is read from user.Credits, not newValue. For example, with configs needing
        /// 1,000,000 and 5,000,000 and a balance of 2,000,000, only the first key is added and the
        /// second waits for a later change. Keys already present are skipped, so each is added
        /// once.
        /// </summary>
        void User_OnCreditsChanged(double oldValue, double newValue)
        {
                User user = UserManager.Instance.User;
                
                foreach(var item in user.LastBundleConfig.HighRollerConfigs)
                {
                        var key = item.GetUnlockKey();
                        if(user.Resources.ContainsKey(key) == false)
                        {
                                if(user.Credits >= item.CreditAmount)
                                {
                                        // Adding this key is what later lets a click start the
                                        // transition instead of showing the requirement text.
                                        user.Resources.Add(key, new Resource() { Name = key, Count = 1 });
                                        HighRollerButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_blue");
                                }
                        }
                }
        }

        private void HighRollerButton_OnClick()
        {
                HighRollerConfig highRoller = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();

                if(highRoller == null)
                {
                        throw new NotImplementedException("Missing High Roller config in Bundles.bytes in HighRoller Tab");
                }

                if (UserManager.Instance.User.Resources.ContainsKey(highRoller.GetUnlockKey()))
                {
                        BeginHighRollerTransition();
                }
                else
                {
                        // The requirement amount is formatted with no decimals into the shared
                        // requirement string.
                        string message = string.Format(GameStrings.HighRollerRequirementText, Util.CreditFormat(highRoller.CreditAmount, false, false, Util.DecimalFormat.NoDecimals));
                        this.UI.ShowGenericTextDialog(message, null, null, true, true, false);
                }
        }

        private void BeginHighRollerTransition()
        {
                if (this.TransitioningToHighRoller)
                {
                        return;
                }

                this.TransitioningToHighRoller = true;
                StatsManager.Instance.LogEvent("HighRollerEnterClick", new Dictionary<string, object>() { { "whichLobby", UserManager.Instance.User.CurrentLobby } });

                GameObject prefab = Resources.Load("HighRollerTransition") as GameObject;
                GameObject transition = Instantiate<GameObject>(prefab);
                transition.transform.parent = this.TransitionParent;

                CameraTransitionType cameraTransitionType = transition.GetComponent<CameraTransitionType>();
                // Only a "FlyUp" transition slides the map content down 1500 units over 4 seconds.
                if (cameraTransitionType != null && cameraTransitionType.TransitionType == "FlyUp" && this.MapContent != null)
                {
                        Vector3 localPosition = this.MapContent.transform.localPosition;
                        localPosition.y -= 1500;
                        Holoville.HOTween.HOTween.To(this.MapContent.transform, 4f, new Holoville.HOTween.TweenParms().Prop("localPosition", localPosition));
                }

                // Invoke finds the method by name, so renaming EndHighRollerTransition breaks this
                // hand-off; the 3-second delay ends before the 4-second map tween does.
                base.Invoke("EndHighRollerTransition", 3f);
        }

        private void EndHighRollerTransition()
        {
                this.TransitioningToHighRoller = false;

                HighRollerConfig highRoller = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();
                // The level comes from the first bundle whose Name equals the config Id; with no
                // match, FirstOrDefault passes the level type's default.
                this.Lobby.TransitionToSlot(highRoller.Id, "Local", null, UserManager.Instance.User.LastBundleConfig.Bundles.Where(b => b.Name == highRoller.Id).Select(b => b.Level).FirstOrDefault());
        }
}
