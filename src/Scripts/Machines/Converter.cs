/*
 * Flips the sign of the character's MainValue, with a jump and a sound, when the character arrives
 * on this cell or clicks itself while standing on it.
 */
using UnityEngine;

public class Converter : Machine {

    public override void InitializeMachine() {
        GM.MainCharScp.ArriveCellEvent += Convert;
        GM.MainCharScp.ClickSelf += Convert;

        //初始化
        InitializeEvent();
    }

    void Convert () {
        if (IsOnCell()) {
            GM.MainCharScp.MainValue *= -1;
            GM.MainCharScp.Char_Jump(true, 0.2f,0.7f);
            GM.AudioScp.PlaySound("Convert", 1f);
        }
    }
}
