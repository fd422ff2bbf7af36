/*
 * Polls input and reports it to the shared EventManager, which supplies the keys, touch colliders,
 * controller buttons and controller axes to watch. Update routes to per-platform checks: touch on
 * Android and iOS, and keys and controller buttons on the Windows player and web player.
 * FixedUpdate reads controller axes on the Windows targets only. The EventManager and main camera
 * are cached in Awake and fetched again after each scene load.
 */
using UnityEngine;
using System.Collections.Generic;
using XboxCtrlrInput;

public class InputHandler : Singleton<InputHandler> {
	public float axisSensitivity;

	private EventManager m_EventManager;
	private Camera m_Camera;
	public LayerMask touchLayerMask;

	// Use this for initialization
	void Awake () {
		m_EventManager = Singleton<EventManager>.Instance;
		m_Camera = Camera.main;
	}

	/// <summary>
	/// Re-fetches EventManager and the camera after a scene load, because the cached references can
	/// belong to a destroyed scene.
	/// </summary>
	void OnLevelWasLoaded(int level) {
		m_EventManager = Singleton<EventManager>.Instance;
		m_Camera = Camera.main;
	}

	void Update() {
		// Platforms without a case, the Unity editor among them, get no input polling.
		switch(Application.platform) {
		case RuntimePlatform.Android:
			_DoAndroidChecks();
			break;
		case RuntimePlatform.IPhonePlayer:
			_DoIOSChecks();
			break;
		case RuntimePlatform.WindowsPlayer:
			_DoWindowsChecks();
			break;
		case RuntimePlatform.WindowsWebPlayer:
			_DoWindowsWebChecks();
			break;
		}
	}

	void FixedUpdate() {
		switch(Application.platform) {
		case RuntimePlatform.Android: break;
		case RuntimePlatform.IPhonePlayer: break;
		case RuntimePlatform.WindowsPlayer: _CheckControllerInputFixed(); break;
		case RuntimePlatform.WindowsWebPlayer: _CheckControllerInputFixed(); break;
		}
	}

	void _DoAndroidChecks() {
		_CheckTouchInput2D();
	}

	void _DoIOSChecks() {
		_CheckTouchInput2D();
	}

	void _DoWindowsChecks() {
		_CheckKeysInput();
		_CheckMouseInput();
		_CheckControllerInput();
	}

	void _DoWindowsWebChecks() {
		_CheckKeysInput();
		_CheckMouseInput();
		_CheckControllerInput();
	}

	void _DoUnityEditorChecks() {
		_CheckKeysInput();
		_CheckMouseInput();
		_CheckControllerInput();
	}

	void _CheckKeysInput() {
		foreach(KeyCode key in m_EventManager.keys) {
			if(Input.GetKeyDown(key)) {
				m_EventManager.KeyIsDown(key);
			}
			if(Input.GetKeyUp(key)) {
				m_EventManager.KeyIsUp(key);
			}
		}
	}

	void _CheckTouchInput2D() {
		// With no touch colliders registered, the camera background turns black and touches are
		// not processed; otherwise it is set white before the loop.
		if(m_EventManager.touchColliders2D.Count == 0) {
			Camera.main.backgroundColor = Color.black;
			return;
		} else {
			Camera.main.backgroundColor = Color.white;
		}
		foreach(Touch touch in Input.touches) {
			Vector3 screenPos = m_Camera.ScreenToWorldPoint(touch.position);
			// A zero-direction 2D raycast returns the collider lying under the touch's world
			// point, if any.
			RaycastHit2D hit = Physics2D.Raycast(screenPos, Vector2.zero);
			if(hit.collider != null) {
				// FindAll keeps every registered entry equal to the hit collider, so a collider
				// registered twice gets each event twice, and one not registered gets none.
				List<Collider2D> colliders = m_EventManager.touchColliders2D.FindAll(
					collider => collider == hit.collider);
				colliders.ForEach(collider => {
					// Touches in the Canceled phase fall through the switch and are not reported.
					switch(touch.phase) {
					case TouchPhase.Began:
						m_EventManager.ColliderBeganTouchOccured(collider, touch);
						break;
					case TouchPhase.Ended:
						m_EventManager.ColliderEndedTouchOccured(collider, touch);
						break;
					case TouchPhase.Moved:
						m_EventManager.ColliderMovedTouchOccured(collider, touch);
						break;
					case TouchPhase.Stationary:
						m_EventManager.ColliderStationaryTouchOccured(collider, touch);
						break;
					}
				});
			}
		}
	}

	void _CheckMouseInput() {

	}

	void _CheckControllerInput() {
		// Down, up and held are tested separately, so on the frame a button is pressed both the
		// down and the held events can fire.
		foreach(EventManager.ControllerAndButton controller in m_EventManager.controllerButtons) {
			if(XCI.GetButtonDown(controller.button, controller.playerNumber))
				m_EventManager.ControllerButtonIsDown(controller.playerNumber, controller.button);
			if(XCI.GetButtonUp(controller.button, controller.playerNumber))
				m_EventManager.ControllerButtonIsUp(controller.playerNumber, controller.button);
			if(XCI.GetButton(controller.button, controller.playerNumber))
				m_EventManager.ControllerButtonIsHeld(controller.playerNumber, controller.button);
		}
	}

	void _CheckControllerInputFixed() {
		foreach(EventManager.ControllerAndAxis controller in m_EventManager.controllerAxes) {
			float axisInput = XCI.GetAxis(controller.axis, controller.playerNumber);
			// We need to test the other axis to ensure we're not looking at tiny analogue movements
			float otherAxisInput;

			// Each stick axis is paired with the other axis of the same stick; triggers and any
			// other axis get zero.
			switch(controller.axis) {
			case XboxCtrlrInput.XboxAxis.LeftStickX: otherAxisInput = XCI.GetAxis(XboxAxis.LeftStickY, controller.playerNumber); break;
			case XboxCtrlrInput.XboxAxis.LeftStickY: otherAxisInput = XCI.GetAxis(XboxAxis.LeftStickX, controller.playerNumber); break;
			case XboxCtrlrInput.XboxAxis.RightStickX: otherAxisInput = XCI.GetAxis(XboxAxis.RightStickY, controller.playerNumber); break;
			case XboxCtrlrInput.XboxAxis.RightStickY: otherAxisInput = XCI.GetAxis(XboxAxis.RightStickX, controller.playerNumber); break;
			default: otherAxisInput = 0; break;
			}

			// Only the case with a nonzero second axis takes the square root.
			float squaredLength = axisInput * axisInput + otherAxisInput * otherAxisInput;
			float input;
			// Example: axis 0.3 and other axis 0.4 give sqrt(0.25) = 0.5, which passes a
			// sensitivity of 0.4 though neither part alone would. With the other axis at 0 the
			// signed value is kept, which is why the test also checks the negative bound.
			if(otherAxisInput != 0)
				input = Mathf.Sqrt(squaredLength);
			else
				input = axisInput;
			if(input >= axisSensitivity || input <= -axisSensitivity) {
				// The reported value is the raw single-axis reading, such as 0.3 above, not the
				// combined length.
				m_EventManager.ControllerAxisHasMoved(controller.playerNumber, controller.axis, axisInput);
			} else {
				// Below the threshold only left-stick axes raise an idle event, named FORCE_IDLE_
				// followed by the player number's text.
				if(controller.axis == XboxCtrlrInput.XboxAxis.LeftStickX || controller.axis == XboxCtrlrInput.XboxAxis.LeftStickY) {
					m_EventManager.NamedEventOccurred("FORCE_IDLE_" + controller.playerNumber.ToString());
				}
			}
		}
	}
}
