/*
 * Handles the MauBinh table's UI button clicks. Most handlers look up a tagged scene object with
 * GameObject.FindGameObjectWithTag and call into it, so those tagged objects must exist when a
 * button is pressed. Ready, SoBai and XepLai also send a SmartFox extension request to
 * ConnectionManager.Connection's last joined room. The class holds no fields, so nothing carries
 * over between clicks.
 */
using System;
using UnityEngine;
using Scripts.Network;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Casino.Utility;

namespace Casino.MauBinh
{
public class ButtonManager : MonoBehaviour {

    public void Back_OnClick()
    {
        GameManager _gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

        _gameManager.PlayerLeaveRoom();
    }

    public void Camera_OnClick()
    {
        CaptureScreen _captureScreen = GameObject.FindGameObjectWithTag("CaptureDialog").GetComponent<CaptureScreen>();
        // The timestamp runs from year down to second, so two captures in the same second get the
        // same file name.
        _captureScreen.filename = string.Format("MauBinh_{0}.png", DateTime.Now.ToString("yyyyMMddHHmmss"));
        _captureScreen.Show();
    }

    public void NapTien_OnClick()
    {
        QuickSMS.Show();
    }

    public void Chat_OnClick()
    {
        Commons.WriteLog("Chat_OnClick");
        ChatManager _chatManager = GameObject.FindGameObjectWithTag("ChatManager").GetComponent<ChatManager>();
        _chatManager.Show();
    }

    public void Setting_OnClick()
    {
        SettingDialog _settingDialog = GameObject.FindGameObjectWithTag("SettingControl").GetComponent<SettingDialog>();
        _settingDialog.Show();

        // The dialog's first child is activated after Show, so the dialog must have at least one
        // child.
        GameObject item = _settingDialog.transform.GetChild(0).gameObject;
        item.SetActive(true);
    }

    /// <summary>
    /// bai_type defaults to 0 and is sent unchanged as "baiType".
    /// </summary>
    public void Ready_OnClick(int bai_type = 0)
    {
        GameManager _gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        // Local board cleanup and the auto-ready/auto-quit cancels run before the request, and the
        // ready button is hidden so it cannot be clicked again.
        _gameManager.ClearBoard();
        _gameManager.CancelAutoReady();
        _gameManager.CancelAutoQuit();
        _gameManager._btnReady.SetActive(false);
        ISFSObject d = SFSObject.NewInstance();
        d.PutBool("isReady", true);
        d.PutInt("baiType", bai_type);
        var sfs = ConnectionManager.Connection;
        sfs.Send(new ExtensionRequest("PLAYER_READY", d, sfs.LastJoinedRoom));
    }

    public void SoBai_OnClick()
    {
        GameManager _gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        // XepBaiConfirm runs before _cardInHand is serialized, so the server receives the hand as
        // it stands after that call.
        _gameManager.XepBaiConfirm();
        ISFSObject d = SFSObject.NewInstance();
        d.PutIntArray("cardInHand", _gameManager._cardInHand.ToArray());
        var sfs = ConnectionManager.Connection;
        sfs.Send(new ExtensionRequest("PLAYER_CONFIRM", d, sfs.LastJoinedRoom));
        // All four arrangement buttons are hidden once the hand is submitted.
        _gameManager._btnXepLai.SetActive(false);
        _gameManager._btnSoBai.SetActive(false);
        _gameManager._btnDoiChi.SetActive(false);
        _gameManager._btnXepBai.SetActive(false);
    }

    public void XepLai_OnClick()
    {
        GameManager _gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        // Returns player 0's cards to their positions, then sends PLAYER_UNCONFIRM with an empty
        // payload.
        _gameManager.MoveUserCardToPos();
        _gameManager._players[0].cardBack.SetActive(false);
        _gameManager._players[0].HidePlayer(false);
        ISFSObject d = SFSObject.NewInstance();
        var sfs = ConnectionManager.Connection;
        sfs.Send(new ExtensionRequest("PLAYER_UNCONFIRM", d, sfs.LastJoinedRoom));
        _gameManager._btnXepLai.SetActive(false);
        _gameManager._btnSoBai.SetActive(false);
        _gameManager._btnDoiChi.SetActive(false);
        _gameManager._btnXepBai.SetActive(false);
    }

    public void DoiChi_OnClick()
    {
        GameManager _gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        // DoiChi only changes local state; no request is sent here.
        _gameManager.DoiChi();
    }

    public void XepBai_OnClick()
    {
        GameManager _gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        _gameManager.XepBai();
    }

    public void CloseResult_OnClick()
    {
        GameManager _gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
    }
}
}
