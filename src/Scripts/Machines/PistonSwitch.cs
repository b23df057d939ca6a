/*
 * Subscribes to the main character's arrival event during initialisation. On each arrival where
 * IsOnCell holds, it toggles the piston on every linked cell.
 */
using System.Collections.Generic;

public class PistonSwitch : Machine {
    public List<CellPos> LinkList = new List<CellPos>();     //連動的Piston

    public override void InitializeMachine() {
        GM.MainCharScp.ArriveCellEvent += Switch;

        //初始化
        InitializeEvent();
    }

    void Switch() {
        if (IsOnCell()) {
            foreach (CellPos Pos in LinkList) {
                Piston Link = Pos.CellBehaviour.CellMachine as Piston;
                // A linked cell whose machine is not a Piston is skipped.
                if (Link != null) Link.StandToggle();
            }
        }
    }
}
