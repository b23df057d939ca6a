/*
 * CellPos is a grid coordinate that finds its scene cell through Cell.Net, and Cell holds one
 * cell's data read from a map file. CellNet indexes scene cells by coordinate or by GameObject
 * through two static tables, which every CellNet instance shares.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 格子座標
/// </summary>
public struct CellPos
{
    public int x;
    public int y;

    public CellPos(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public CellBehaviour CellBehaviour => Cell.Net[this];

    public GameObject GameObject => CellBehaviour.gameObject;

    public static CellPos operator +(CellPos A, CellPos B) => new CellPos(A.x + B.x, A.y + B.y);

    public static bool operator ==(CellPos A, CellPos B) => A.x == B.x && A.y == B.y;

    public static bool operator !=(CellPos A, CellPos B) => !(A == B);

    public override bool Equals(object obj) => obj is CellPos P && P == this;

    /// <summary>
    /// For y between 0 and MapH - 1, x·MapH + y gives each in-map cell its own hash.
    /// </summary>
    public override int GetHashCode() => x * Maping.MapH + y;
}

/// <summary>
/// 地圖檔裡的格子資料
/// </summary>
public class Cell
{
    public static CellNet Net = new CellNet();

    public CellPos Pos;
    public int Value;
    public int Index;
    public int Face;

    public CellBehaviour CellBehaviour => Net[Pos];
}

/// <summary>
/// 場景中所有格子
/// </summary>
public class CellNet
{
    /// <summary>
    /// A coordinate outside the map throws IndexOutOfRangeException, and a GameObject missing from
    /// the dictionary throws KeyNotFoundException.
    /// </summary>
    public static CellBehaviour[,] MapCell = new CellBehaviour[Maping.MapW, Maping.MapH];
    public static Dictionary<GameObject, CellBehaviour> MapCellGO = new Dictionary<GameObject, CellBehaviour>();

    public CellBehaviour this[int x, int y] => MapCell[x, y];

    public CellBehaviour this[CellPos Pos] => MapCell[Pos.x, Pos.y];

    public CellBehaviour this[GameObject GO] => MapCellGO[GO];
}
