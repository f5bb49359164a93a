/*
 * Each value is the level times ten, so Level3_1 is 31; the Level_ names alias those, and
 * Level_1_b alone is 9, below Level1.
 */
namespace gardaLia.Engine
{
public enum H264Level
{
Level1 = 10,
Level1_1 = 11,
Level1_2 = 12,
Level1_3 = 13,
Level2 = 20,
Level2_1 = 21,
Level2_2 = 22,
Level3 = 30,
Level3_1 = 31,
Level3_2 = 32,
Level4 = 40,
Level4_1 = 41,
Level4_2 = 42,
Level5 = 50,
Level5_1 = 51,
Level_1 = Level1,
Level_1_b = 9,
Level_1_1 = Level1_1,
Level_1_2 = Level1_2,
Level_2 = Level2,
Level_2_1 = Level2_1,
Level_2_2 = Level2_2,
Level_3 = Level3,
Level_3_1 = Level3_1,
Level_3_2 = Level3_2,
Level_4 = Level4,
Level_4_1 = Level4_1,
Level_4_2 = Level4_2,
Level_5 = Level5,
Level_5_1 = Level5_1,
}
}
#pragma warning disable 1591
#pragma warning restore 1591
