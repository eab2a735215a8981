/*
 * Drives a looping on-screen finger hint for one of three gestures: a repeated tap, a tween to a
 * point, or a tween by an offset. Each setup method fills the shared position and delay fields,
 * then starts a loop of start step, iTween motion, oncomplete callback and a reset coroutine that
 * calls the start step again. LateUpdate pauses or resumes the loop when the player takes over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialFingerUI : MonoBehaviour 
{
	public enum FingerUIAction 
	{
		NONE,
		TAP,
		SWIPE,
		MOVE_TO,
		MOVE_BY
	}

	public GameObject fingerUI;
	public Animator fingerAnim;
	
	public SpecialMoveHUD specialMoveHud;

	/// <summary>
	/// Tween duration in seconds.
	/// </summary>
	private float _actionTimeLength;
	private Vector3 _startPos;
	/// <summary>
	/// A world point for MOVE_TO, but a relative offset handed to iTween.MoveBy for MOVE_BY.
	/// </summary>
	private Vector3 _finishPos;
	private float _delayBefore;
	private float _delayAfter;
	
	private IEnumerator _coroutineStartAction;
	private IEnumerator _coroutineFinishAction;
	
	private List<FriendlyCharacter> _friendlyCharacters = new List<FriendlyCharacter>();
	private FriendlyCharacter _mainCharacter;
	private FingerUIAction _fingerActionType;
	
	/// <summary>
	/// Set while a MOVE_TO or MOVE_BY loop runs; LateUpdate clears it when the player takes over,
	/// then restarts the loop once they stop.
	/// </summary>
	private bool _isFingerActionStarted = false;
	private float _delayTouch;
	private bool _useSkillCardPos;

	void OnDisable ()
	{
		gameObject.SetActive(false);
	}

	public void SetUpAndStartTapAction (Transform startPos, bool useSkillCardPos, float delayBefore, float delayAfter)
	{
		// When startPos is null and useSkillCardPos is false, _startPos keeps whatever value an
		// earlier setup left.
		if (startPos) {
			_startPos = startPos.position;
		} else {
			if (useSkillCardPos) {
				_startPos = fingerUI.transform.position;
			}
		}
		_delayBefore = delayBefore;
		_delayAfter = delayAfter;
		
		_fingerActionType = FingerUIAction.TAP;
		StartTapAction();
	}
	
	/// <summary>
	/// WaitAndResetTap lifts the finger after _delayBefore and calls back here after _delayAfter,
	/// so the tap repeats until coroutines are stopped; LateUpdate has no TAP case to pause it.
	/// </summary>
	void StartTapAction ()
	{
		fingerUI.transform.position = _startPos;
		fingerUI.SetActive(true);
		PlayAnimation ("DragDown");
		StartCoroutine (WaitAndResetTap());
	} 	
	
	IEnumerator WaitAndResetTap ()
	{
		yield return new WaitForSeconds(_delayBefore);
		PlayAnimation ("DragUp");
		yield return new WaitForSeconds(_delayAfter);
		
		StartTapAction();
	} 
	
	public void SetUpAndStartMoveToAction (float actionTimeLength, bool useSkillCardPos, Transform startPos, Transform finishPos, 
							float delayBefore, float delayAfter, CombatState combatState)
	{
		_actionTimeLength = actionTimeLength;
		
		combatState.ListFriendlyCharacters(_friendlyCharacters);
		// Indexing 0 needs ListFriendlyCharacters to leave at least one character in the list; an
		// empty list throws here.
		_mainCharacter = _friendlyCharacters[0];
		_useSkillCardPos = useSkillCardPos;
		
		if (startPos) {
			_startPos = startPos.position;
		} else {
			if (useSkillCardPos) {
				_startPos = fingerUI.transform.position;
			}
		}
		if (finishPos) {
			_finishPos = finishPos.position;
		} else {
			// The default target is the screen centre in pixel units, e.g. (960, 540, 0) on a
			// 1920x1080 screen.
			_finishPos = new Vector3 (Screen.width/2, Screen.height/2, 0);
		}
		
		_delayBefore = delayBefore;
		_delayAfter = delayAfter;
		_delayTouch = 0;
		
		_fingerActionType = FingerUIAction.MOVE_TO;
		StartMoveToAction();
		_isFingerActionStarted = true;
	}
	
	void StartMoveToAction ()
	{
		fingerUI.transform.position = _startPos;
		fingerUI.SetActive(true);
		PlayAnimation ("DragDown");
		WaitAndStartMoveTo (_delayBefore);
	}	
	
	void MoveToActionFinished ()
	{
		_coroutineFinishAction = WaitAndResetMoveTo (_delayAfter);
		StartCoroutine(_coroutineFinishAction);
	} 	
	
	void WaitAndStartMoveTo (float waitTime)
	{
		// The wait becomes iTween's delay, so the finger rests pressed at _startPos for
		// _delayBefore before moving; MoveToActionFinished is reached by name, so renaming it
		// breaks the loop.
		iTween.MoveTo(fingerUI, iTween.Hash("position", _finishPos, "delay", waitTime, "time", _actionTimeLength,
				"oncomplete", "MoveToActionFinished", "oncompletetarget", this.gameObject));
	}	
	
	IEnumerator WaitAndResetMoveTo (float waitTime)
	{
		PlayAnimation ("DragUp");
		
		yield return new WaitForSeconds(waitTime);
		
		iTween.Stop (fingerUI);
		fingerUI.SetActive(false);
		StartMoveToAction();
	} 
	
	public void SetUpStartMoveByAction (Transform startPos, bool useSkillCardPos, float actionTimeLength, float moveAmountX, float moveAmountY,
										float moveAmountZ, float delayBefore, float delayAfter, CombatState combatState)
	{
		_actionTimeLength = actionTimeLength;
		
		combatState.ListFriendlyCharacters(_friendlyCharacters);
		_mainCharacter = _friendlyCharacters[0];
		
		if (startPos == null) {
			if (useSkillCardPos) {
				_startPos = fingerUI.transform.position;
			} else {
				_startPos = _mainCharacter.transform.position;
			}
		} else {
			_startPos = startPos.position;
		}

		_finishPos = new Vector3 (moveAmountX, moveAmountY, moveAmountZ);
		
		_delayBefore = delayBefore;
		_delayAfter = delayAfter;
		_delayTouch = 0;
		
		_fingerActionType = FingerUIAction.MOVE_BY;
		StartMoveByAction();
		_isFingerActionStarted = true;
	}
	
	void StartMoveByAction ()
	{		
		_coroutineStartAction = WaitAndStartMoveBy (_delayBefore);
		StartCoroutine(_coroutineStartAction);
	}	
	
	void MoveByActionFinished ()
	{
		_coroutineFinishAction = WaitAndResetMoveBy (_delayAfter);
		StartCoroutine(_coroutineFinishAction);
	} 	
	
	IEnumerator WaitAndStartMoveBy (float waitTime)
	{
		yield return new WaitForSeconds (waitTime);

		fingerUI.transform.position = _startPos;
		fingerUI.SetActive (true);

		// With delayBefore 1, the finger appears after 1s, switches to DragDown after another 1s,
		// and the tween adds a further 1s delay before moving.
		yield return new WaitForSeconds (waitTime);
		
		PlayAnimation ("DragDown");
		
		iTween.MoveBy(fingerUI, iTween.Hash("amount", _finishPos, "delay", waitTime,
				"time", _actionTimeLength,
				"oncomplete", "MoveByActionFinished", "oncompletetarget", this.gameObject));
	}	
	
	IEnumerator WaitAndResetMoveBy (float waitTime)
	{
		PlayAnimation ("DragUp");
		
		yield return new WaitForSeconds(waitTime);
		
		iTween.Stop (fingerUI);
		fingerUI.SetActive(false);
		StartMoveByAction();
	}  
	
	public void StopAction ()
	{
		ResetAction();
		_fingerActionType = FingerUIAction.NONE;
	}
	
	/// <summary>
	/// Unlike StopAction, this keeps _fingerActionType, so LateUpdate can restart the loop later.
	/// </summary>
	public void ResetAction ()
	{
		iTween.Stop (fingerUI);
		StopAllCoroutines();
		fingerUI.SetActive(false);
	}
	
	void LateUpdate ()
	{
		switch (_fingerActionType) 
		{
			// With no action set, this stops tweens and coroutines and hides the finger on every
			// frame.
			case FingerUIAction.NONE:
				StopAction();
				break;
			case FingerUIAction.MOVE_BY:
				if (_mainCharacter.IsHumanCurrentlyDragging) {
					ResetAction();
					_isFingerActionStarted = false;
				} else {
					if (!_isFingerActionStarted) {
						StartMoveByAction();
						_isFingerActionStarted = true;
					}
				}
				break;
			case FingerUIAction.MOVE_TO:
				// MOVE_TO is only paused and resumed when the finger starts from the skill card
				// position; otherwise its loop runs untouched.
				if (_useSkillCardPos) {
					if (specialMoveHud.IsUsingSpecial) {
						ResetAction();
						_isFingerActionStarted = false;
					} else {
						if (!_isFingerActionStarted) {
							StartMoveToAction();
							_isFingerActionStarted = true;
						}
					}
				}
				break;
		}
	}
	
	/// <summary>
	/// Clears all four animator bools before setting one, so at most one of those four is true
	/// afterwards.
	/// </summary>
	void PlayAnimation (string param)
	{
		fingerAnim.SetBool ("Idle", false);
		fingerAnim.SetBool ("DragDown", false);
		fingerAnim.SetBool ("DragIdle", false);
		fingerAnim.SetBool ("DragUp", false);
		
		fingerAnim.SetBool (param, true);
	}
}
