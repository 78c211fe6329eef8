/*
 * Shows a standard dialog with up to two localized buttons and freezes game time while it is open.
 * Closing the dialog finishes the action and then calls the optional handler from the caller, in
 * subscription order.
 */
using System;
using Zenmetor.Localization;
using System.Collections.Generic;
using UnityEngine;

public class DungeonAction_ShowStandartDialogWnd : GameAction {
	string _title;
	string _text;
	string _firstButtonName;
	string _secondButtonName;
	bool _removeCancelButton;

	DungeonContext _ctx;

	Action _handlerButtonPressed;

	public DungeonAction_ShowStandartDialogWnd(DungeonContext ctx, string title, string text, string firstButtonName = "", string secondButtonName = "", bool removeCancelButton = false, Action handlerButtonPressed = null) {
		_title = title;
		_text = text;
		_firstButtonName = firstButtonName;
		_secondButtonName = secondButtonName;
		_removeCancelButton = removeCancelButton;
		_handlerButtonPressed = handlerButtonPressed;
		_ctx = ctx;
	}

	public override void Start() {
		base.Start();
		Time.timeScale = 0;
		List<DialogButtonData> buttonDatas = new List<DialogButtonData>();
		// An empty name skips that button. A name serves as both the button id and the
		// localization key, so neither name may be null.
		if (_firstButtonName.Length != 0) {
			buttonDatas.Add(new DialogButtonData(_firstButtonName, Strings.GetString(_firstButtonName)));
		}
		if (_secondButtonName.Length != 0) {
			buttonDatas.Add(new DialogButtonData(_secondButtonName, Strings.GetString(_secondButtonName)));
		}
		// The last argument shows the cancel button unless its removal was requested.
		StandardDialog dialog = StandardDialog.ShowDialog(_ctx.app, buttonDatas, _title, _text, !_removeCancelButton);
		dialog.DialogClosed += Handle_CloseButton;
		dialog.DialogClosed += _handlerButtonPressed;
	}

	void Handle_CloseButton() {
		Finish();
	}

	protected override void Release() {
		// Restores normal game time, undoing the zero time scale set in Start.
		Time.timeScale = 1;
		base.Release();
	}
}
