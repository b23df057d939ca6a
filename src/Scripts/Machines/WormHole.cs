/// <summary>
/// On each arrival of the main character where IsOnCell holds, sends it to the cell at LinkPos
/// through MainBallTP.
/// </summary>
public class WormHole : Machine {
    public CellPos LinkPos;     //目的Cell

    public override void InitializeMachine() {
        GM.MainCharScp.ArriveCellEvent += Pass;

        //初始化
        InitializeEvent();
    }

    void Pass() {
        if (IsOnCell()) {
            GM.MainCharScp.MainBallTP(LinkPos.CellBehaviour, true, false);
        }
    }
}
