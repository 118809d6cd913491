/*
 * Lets the player work a lock on an entity whose lock type is Simple or Key. A Simple lock shows a
 * latch slider. A Key lock shows a keypad when its key type is Code; otherwise it shows the
 * player's matching key and the latch. Key locks also get a lock-pick tool slot whose button is
 * gated by skill level. Every unlock attempt goes through PickLock, which builds a PicklockData
 * and passes it to the lock's Picklock. On success a door closes the panel after half a second of
 * real time, and a container switches to the Loot panel. PickLockWithTool sets m_pUseTool for a
 * single attempt, and PickLock clears it again at the end.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

namespace alrato {
	public class UIPanelLock : UIIPTopPanel {

		/// <summary>
		/// Maximum number of digits the code field accepts.
		/// </summary>
		private const int PASSWORD_MAX_LENGTH = 10;

		// private --------------------------------------------------------------
		[SerializeField]
		private UILabel m_pLabelEntityName = null;
		[SerializeField]
		private UILabel m_pLabelLatch = null;
		[SerializeField]
		private UILabel m_pLabelLocked = null;
		[SerializeField]
		private UILabel m_pLabelUnlocked = null;
		[SerializeField]
		private UISlider m_pSliderLatch = null;
		[SerializeField]
		private UIDragableItem m_pSlotKey = null;

		[SerializeField]
		private UIWidget m_pPanelCode = null;
		[SerializeField]
		private UILabel m_pLabelPassword = null;
		[SerializeField]
		private UILabel m_pLabelEnterField = null;

		[SerializeField]
		private UIWidget m_pPanelNumKeys = null;

		[SerializeField]
		private UIButton m_pBtnEnter = null;
		[SerializeField]
		private UILabel m_pLabelEnter = null;
		[SerializeField]
		private UIButton m_pBtnReset = null;
		[SerializeField]
		private UILabel m_pLabelReset = null;

		[SerializeField]
		private UIButton m_pBtnPickLock = null;
		[SerializeField]
		private UILabel m_pLabelPickLock = null;

		[SerializeField]
		private UIDragableItem m_pSlotUnlockTool = null;
		[SerializeField]
		private UILabel m_pLabelRequiredLvl = null;

		/// <summary>
		/// Linked lockable entity. UpdateSlotsInfo returns early while this is null.
		/// </summary>
		private ILockable m_pLockData = null;

		/// <summary>
		/// Set by the Pick lock button so that the next PickLock call uses the unlock tool instead
		/// of a key or code.
		/// </summary>
		private bool m_pUseTool = false;

		protected override void Awake () {
			base.Awake();
			// Warnings are gathered here and logged together as one error at the end of Awake.
			List<string> warns = new List<string>();

			if(m_pSliderLatch == null) {
				warns.Add("\"Latch\" slider is not set.");
			}

			if(m_pSlotKey == null) {
				warns.Add("\"Key\" item slot is not set.");
			} else {
				m_pSlotKey.Disable();
			}

			if(m_pPanelCode == null) {
				warns.Add("\"Code\" UIWidget is not set.");
			}

			if(m_pPanelNumKeys == null) {
				warns.Add("\"Number keys\" UIWidget is not set.");
			} else {
				// Only children with one-character names get a dial handler, because DialNumber
				// takes the child's name as the digit.
				for(int i = 0; i < m_pPanelNumKeys.transform.childCount; ++i) {
					Transform t = m_pPanelNumKeys.transform.GetChild(i);
					if(t.name.Length > 1) {
						continue;
					}

					UIButton b = t.GetComponent<UIButton>();
					if(b != null) {
						b.onClick.Add(new EventDelegate(GetDialNumber(b)));
					}
				}
			}

			if(m_pBtnEnter == null) {
				warns.Add("\"Enter\" button is not set.");
			} else {
				// Enter submits through PickLock; for Code locks it sends the typed digits.
				m_pBtnEnter.onClick.Add(new EventDelegate(PickLock));
			}

			if(m_pBtnReset == null) {
				warns.Add("\"Reset\" button is not set.");
			} else {
				m_pBtnReset.onClick.Add(new EventDelegate(ResetCode));
			}

			if(m_pBtnPickLock == null) {
				warns.Add("\"Pin lock\" button is not set.");
			} else {
				m_pBtnPickLock.onClick.Add(new EventDelegate(PickLockWithTool));
			}

			if(m_pSlotUnlockTool == null) {
				warns.Add("\"Unlock tool\" item slot is not set.");
			} else {
				m_pSlotUnlockTool.Disable();
			}

			// The emitter path goes last, and all lines are joined with newlines into a single
			// error.
			if(warns.Count > 0) {
				warns.Add("Emitter: " + Tools.GetFullName(transform));
				string[] wArr = new string[warns.Count];
				warns.CopyTo(wArr);
				Debug.LogError(string.Join("\n", wArr));
			}
		}

		public override void Open ( Entity e ) {
			if(e == null) {
				Log.Error("Entity for UIPanelLock.Open always must be not null! Error emmiter: " + Tools.GetFullName(transform));
				return;
			}

			if(!(e is ILockable)) {
				Log.Error("Entity for UIPanelLock.Open must implement ILockable interface! Error emmiter: " + Tools.GetFullName(transform));
				return;
			}

			ILockable lData = e as ILockable;

			// Locks that are neither Key nor Simple close the interaction panel immediately
			// instead of opening this panel.
			if(lData.lockType != LockType.Key && lData.lockType != LockType.Simple) {
				UIInteractionPanel.instance.CloseImmediately();
				return;
			}

			if(m_pLabelEntityName != null) {
				m_pLabelEntityName.text = Tr.T(e.name);
			}

			base.Open(e);
		}

		public override void OnCreateLink ( ILinkable another ) {
			if(another is ILockable) {
				m_pLockData = another as ILockable;
				// A lock that is already unlocked and not broken skips this panel: containers go
				// straight to Loot, and anything else closes the interaction panel.
				if(m_pLockData.lockType != LockType.Broken && m_pLockData.lockedType == LockedType.Unlocked) {
					if(another is Container) {
						SceneUIManager.instance.OpenInteractionPanel("Loot");
					} else {
						SceneUIManager.instance.CloseInteractionPanel();
					}
				}
			}
		}

		public override void OnDestroyLinks ( List <ILinkable> links ) {
			m_pLockData = null;
		}

		public override void UpdateSlotsInfo () {
			if(m_pLockData == null) {
				return;
			}

			// Each branch shows the widgets its lock type uses and hides the rest. Other lock
			// types leave every widget as it is.
			switch(m_pLockData.lockType) {
				case LockType.Simple: {
						if(m_pLabelLatch != null && !m_pLabelLatch.gameObject.activeSelf) {
							NGUITools.SetActive(m_pLabelLatch.gameObject, true);
						}

						if(m_pSliderLatch != null) {
							if(!m_pSliderLatch.gameObject.activeSelf) {
								NGUITools.SetActive(m_pSliderLatch.gameObject, true);
							}

							SetLatch();
						}

						if(m_pSlotKey != null && m_pSlotKey.gameObject.activeSelf) {
							NGUITools.SetActive(m_pSlotKey.gameObject, false);
						}

						if(m_pPanelCode != null && m_pPanelCode.gameObject.activeSelf) {
							NGUITools.SetActive(m_pPanelCode.gameObject, false);
						}

						if(m_pBtnPickLock != null && m_pBtnPickLock.gameObject.activeSelf) {
							NGUITools.SetActive(m_pBtnPickLock.gameObject, false);
						}

						if(m_pSlotUnlockTool != null && m_pSlotUnlockTool.gameObject.activeSelf) {
							NGUITools.SetActive(m_pSlotUnlockTool.gameObject, false);
						}

						if(m_pLabelRequiredLvl != null && m_pLabelRequiredLvl.gameObject.activeSelf) {
							NGUITools.SetActive(m_pLabelRequiredLvl.gameObject, false);
						}
					}
				break;
				case LockType.Key: {
						if(m_pLabelLatch != null && m_pLabelLatch.gameObject.activeSelf) {
							NGUITools.SetActive(m_pLabelLatch.gameObject, false);
						}

						Debug.Log(m_pLockData.keyType);
						if(m_pLockData.keyType == KeyType.Code) {
							if(m_pSlotKey != null && m_pSlotKey.gameObject.activeSelf) {
								NGUITools.SetActive(m_pSlotKey.gameObject, false);
							}

							if(m_pSliderLatch != null && m_pSliderLatch.gameObject.activeSelf) {
								NGUITools.SetActive(m_pSliderLatch.gameObject, false);
							}

							if(m_pPanelCode != null) {
								if(!m_pPanelCode.gameObject.activeSelf) {
									NGUITools.SetActive(m_pPanelCode.gameObject, true);
								}

								// Switching to the keypad always clears any partly typed code.
								ResetCode();
							}
						} else {
							if(m_pSlotKey != null) {
								if(!m_pSlotKey.gameObject.activeSelf) {
									NGUITools.SetActive(m_pSlotKey.gameObject, true);
								}

								// The key slot holds the player's item whose id equals the lock's
								// lockId; when none is found, the label says so.
								m_pSlotKey.item = Player.instance.inventory.Find(m_pLockData.lockId);

								if(m_pSlotKey.item == null) {
									m_pSlotKey.label.text = Tr.T("Key not found");
								}
							}

							if(m_pSliderLatch != null) {
								if(!m_pSliderLatch.gameObject.activeSelf) {
									NGUITools.SetActive(m_pSliderLatch.gameObject, true);
								}

								SetLatch();
							}

							if(m_pPanelCode != null && m_pPanelCode.gameObject.activeSelf) {
								NGUITools.SetActive(m_pPanelCode.gameObject, false);
							}
						}

						if(m_pSlotUnlockTool != null) {
							if(!m_pSlotUnlockTool.gameObject.activeSelf) {
								NGUITools.SetActive(m_pSlotUnlockTool.gameObject, true);
							}

							// The tool item is looked up by a fixed id that depends on the key
							// type; other key types get no tool.
							if(m_pLockData.keyType == KeyType.KeyId) {
								m_pSlotUnlockTool.item = Player.instance.inventory.Find(610035);
							} else if(m_pLockData.keyType == KeyType.Code || m_pLockData.keyType == KeyType.ElectronicKeyId) {
								m_pSlotUnlockTool.item = Player.instance.inventory.Find(610036);
							} else {
								m_pSlotUnlockTool.item = null;
							}

							if(m_pSlotUnlockTool.item == null) {
								m_pSlotUnlockTool.label.text = Tr.T("Tool not found");
							}
						}

						if(m_pBtnPickLock != null) {
							if(!m_pBtnPickLock.gameObject.activeSelf) {
								NGUITools.SetActive(m_pBtnPickLock.gameObject, true);
							}

							// Enabled only when a tool is found and skill is at least lockLevel.
							// Skill 2 against lock level 3 disables it and shows "Level required:
							// 3 (Current: 2)".
							UITools.SetButtonState(m_pBtnPickLock, m_pSlotUnlockTool.item != null && Player.instance.picklockSkill >= m_pLockData.lockLevel);
						}

						if(m_pLabelRequiredLvl != null) {
							if(Player.instance.picklockSkill < m_pLockData.lockLevel) {
								if(!m_pLabelRequiredLvl.gameObject.activeSelf) {
									NGUITools.SetActive(m_pLabelRequiredLvl.gameObject, true);
								}

								m_pLabelRequiredLvl.text = Tr.T("Level required") + ": " + m_pLockData.lockLevel + " (" + Tr.T("Current") + ": " + Player.instance.picklockSkill + ")";
							} else if(m_pLabelRequiredLvl.gameObject.activeSelf) {
								NGUITools.SetActive(m_pLabelRequiredLvl.gameObject, false);
							}
						}
					}
				break;
			}
		}

		/// <summary>
		/// The closure captures the button, so the digit is read from its name when the button is
		/// clicked.
		/// </summary>
		private EventDelegate.Callback GetDialNumber ( UIButton b ) {
			if(b == null) {
				return null;
			}

			return ( ) => {
				DialNumber(b.name);
			};
		}

		private void DialNumber ( string num ) {
			// Accepts a single character from 0 to 9 and only while the field holds fewer than 10
			// characters; a field with 9 digits takes a 10th digit and then rejects the 11th.
			if(m_pLabelEnterField == null || string.IsNullOrEmpty(num) || num.Length > 1 || !"0123456789".Contains(num) || m_pLabelEnterField.text.Length >= PASSWORD_MAX_LENGTH) {
				return;
			}

			m_pLabelEnterField.text += num;
		}

		private void ResetCode () {
			if(m_pLabelEnterField != null) {
				m_pLabelEnterField.text = string.Empty;
			}
		}

		/// <summary>
		/// Target state is Unlocked and the player's picklock skill is passed as the level. Simple
		/// locks always use the Picklock method. For Key locks, a Code lock without the tool sends
		/// the typed text as Uid. Otherwise the tool is sent with the Picklock method, or the key
		/// with the Item method. A missing item refreshes the slots and aborts.
		/// </summary>
		private void PickLock () {
			PicklockData pickData = new PicklockData();
			pickData.lockedType = LockedType.Unlocked;
			pickData.level = Player.instance.picklockSkill;

			switch(m_pLockData.lockType) {
				case LockType.Simple:
					pickData.picklockMethod = PicklockMethod.Picklock;
					break;
				case LockType.Key:
					if(m_pLockData.keyType == KeyType.Code && !m_pUseTool) {
						pickData.picklockMethod = PicklockMethod.Uid;
						pickData.uid = m_pLabelEnterField.text;
					} else {
						pickData.picklockMethod = m_pUseTool ? PicklockMethod.Picklock : PicklockMethod.Item;

						if(m_pUseTool) {
							if(m_pSlotUnlockTool.item == null) {
								UpdateSlotsInfo();
								return;
							}
							pickData.item = m_pSlotUnlockTool.item;
						} else {
							if(m_pSlotKey.item == null) {
								UpdateSlotsInfo();
								return;
							}
							pickData.item = m_pSlotKey.item;
						}
					}
					break;
			}

			if(m_pLockData.Picklock(pickData)) {
				if(m_pSliderLatch != null) {
					// Removing the latch listener stops UseLatchSlider from firing another attempt
					// while the refresh below moves the slider to the unlocked position.
					m_pSliderLatch.onChange.Clear();
				}
				UpdateSlotsInfo();

				if(m_pLockData is Door) {
					// The delayed close is started only while this component is enabled.
					if(enabled) {
						StartCoroutine("WaitAndClosePanel");
					}
				} else if(m_pLockData is Container) {
					UIInteractionPanel.instance.Open("Loot", m_pSlotsEntity);
				}

			} else if(pickData.picklockMethod == PicklockMethod.Picklock) {
				SceneUIManager.ShowMessage(Tr.T("Lockpicking fails"), LogType.Error);
			} else if(pickData.picklockMethod == PicklockMethod.Uid) {
				SceneUIManager.ShowMessage(Tr.T("Wrong code"), LogType.Error);
			}

			if(m_pUseTool) {
				m_pUseTool = false;
			}
		}

		private void UseLatchSlider () {
			if(m_pSliderLatch == null) {
				return;
			}

			// Rounds the slider value, so only a drag past the midpoint counts: 0.6 gives
			// floor(1.1) = 1 and triggers an attempt, while 0.4 gives 0.
			if(Mathf.FloorToInt(m_pSliderLatch.value + 0.5f) == 1) {
				PickLock();
			}
		}

		private void PickLockWithTool () {
			m_pUseTool = true;
			PickLock();
		}

		private void SetLatch () {
			if(m_pLockData == null || m_pSliderLatch == null) {
				return;
			}

			// A locked latch sits at 0, gets the UseLatchSlider listener and has its colliders
			// enabled. An unlocked latch sits at 1 and cannot be dragged.
			bool isLocked = m_pLockData.lockedType == LockedType.Locked;

			m_pSliderLatch.value = isLocked ? 0.0f : 1.0f;
			if(isLocked) {
				EventDelegate.Add(m_pSliderLatch.onChange, UseLatchSlider);
			}

			if(m_pSliderLatch.collider != null) {
				m_pSliderLatch.collider.enabled = isLocked;
			}

			if(m_pSliderLatch.thumb != null && m_pSliderLatch.thumb.collider != null) {
				m_pSliderLatch.thumb.collider.enabled = isLocked;
			}
		}

		public override void UpdateLang () {
			if(m_pLabelLatch != null) {
				m_pLabelLatch.text = Tr.T("Latch");
			}

			if(m_pLabelLocked != null) {
				m_pLabelLocked.text = Tr.T("Locked");
			}

			if(m_pLabelUnlocked != null) {
				m_pLabelUnlocked.text = Tr.T("Unlocked");
			}

			if(m_pLabelPassword != null) {
				m_pLabelPassword.text = Tr.T("Password");
			}

			if(m_pLabelEnter != null) {
				m_pLabelEnter.text = Tr.T("Enter");
			}

			if(m_pLabelReset != null) {
				m_pLabelReset.text = Tr.T("Reset");
			}

			if(m_pLabelPickLock != null) {
				m_pLabelPickLock.text = Tr.T("Pick lock");
			}
		}

		/// <summary>
		/// If the panel is already closed it exits at once. Otherwise it waits 0.5 seconds of real
		/// time and checks again before closing, because the panel may have closed during the wait.
		/// </summary>
		private IEnumerator WaitAndClosePanel () {
			if(!UIInteractionPanel.instance.isOpened) {
				yield break;
			}

			yield return StartCoroutine(Tools.WaitForRealSeconds(0.5f));

			if(UIInteractionPanel.instance.isOpened) {
				UIInteractionPanel.instance.Close();
			}
		}

		public override string panelName { get { return "Lock"; } }
	}
}
