using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Level_Machine", menuName = "Scriptable Object/Level_Machine")]
public class Level_Machine : ScriptableObject
{
    /// <summary>
    /// Per-profile level state. Show_Panel_Win and Save_Auto change the asset while the game runs.
    /// </summary>
    [Header("Уровень")]
    public int Level;
    [Header("Задача для уровня")]
    public int Destroy_block;

    /*CurrentProfile
     *  Music_Clip_Menu[0] – Главное Меню
     *  Music_Clip_Menu[1] – Кастомизация
     *  Music_Clip_Menu[2] – Нельзя доступ
     * 
     *  Background[0] – Распологается не на панели (камера)
     *  Background[1] – Панель Главное меню
     *  Background[2] – Панель Кастомизации
    */
    [Header ("Фон")]
    public List<Sprite> Background;
    /// <summary>
    /// Index into Background, cycled on each win.
    /// </summary>
    public int Background_count;

    /* Music_Clip_Menu[0] – Отсылка на меню
     * 
     * Music_Clip_Level[0] – Level_1, Music_Count=0
     * Music_Clip_Level[1] – Level_2, Music_Count=1
     * Music_Clip_Level[2] – Level_3, Music_Count=2
     * Music_Clip_Level[3] – Level_4, Music_Count=3
     * Music_Clip_Level[4] – Level_5, Music_Count=4
     * Music_Clip_Level[5] – Level_6, Music_Count=0
     */
    [Header ("Музыка - меню")]
    public List<AudioClip> Music_Clip_Menu;
    [Header ("Музыка - уровней")]
    public List<AudioClip> Music_Clip_Level;
    /// <summary>
    /// Index into Music_Clip_Level; it wraps back to 0 after the last clip.
    /// </summary>
    public int Music_Count;
    /* 
     * 
     * Music_Clip_Complete[0] - Победа
     * Music_Clip_Complete[1] - Поражения
     */
    [Header ("Музыка - победы/поражения")]
    public List<AudioClip> Music_Clip_Complete;

    /* FX_Clip_Menu[0] – Кнопка
     * 
     * FX_Clip_Level[0] – Rotate block
     * FX_Clip_Level[1] – Fall block
     * FX_Clip_Level[2] – Erase mini
     */
    [Header ("Эффект - меню")]
    public List<AudioClip> FX_Clip_Menu;
    [Header ("Эффект - уровень")]
    public List<AudioClip> FX_Clip_Level;
}
