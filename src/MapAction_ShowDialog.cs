/// <summary>
/// Opens an on-map story dialog by id, starts it, and finishes this action when the dialog raises
/// DialogClosed.
/// </summary>
public class MapAction_ShowDialog : GameAction
{
    MapContext _ctx;
    string _dialogId;

    public MapAction_ShowDialog(MapContext ctx, string dialogId) {
      _ctx = ctx;
      _dialogId = dialogId;
    }

    public override void Start() {
      base.Start();

      OnMapStoryDialog dlg = OnMapStoryDialog.Show(_ctx.app, _dialogId);
      dlg.StartDialog();
      dlg.DialogClosed += Finish;
    }
}
