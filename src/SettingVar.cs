using UnityEngine;

/// <summary>
/// Shared tuning values. They are static fields, not constants, so any script can change them at
/// runtime and later readers see the change.
/// </summary>
public static class SettingVar
{
    // Enemy Kind

    public static int ENEMY_KIND_COUNT = 1;                 // 몬스터의 종류 개수
    /// <summary>
    /// One probability per enemy kind, so its length matches ENEMY_KIND_COUNT, which is 1.
    /// </summary>
    public static int[] ENEMY_KIND_PROB = {10};							// 몬스터 나타나는 확률
 

    // Map Row Column

    public static float BLOCK_TERM = 3f;					// Mapping 의 Row , Column
    public static float PLAYER_RADIUS = 0.4f;               // 미러 격자의 짧은 변의 반지름
    public static float LINE_TERM = 0.5f;					// 끝 라인으로 부터의 간격
    public static Vector2 PLAYER_POSITION = new Vector2(0,0);   // Player Posi

    // Cannon

    public static float BALL_VELOCITY = 250f;               // 기본 미러의 속도
    public static float FIRST_BALL_TERM = 0.65f;            // 슈퍼 터치를 위한 기본 텀

    //UI Button

    public static float BOTTOM_UI_PANEL = 0.15f;            // Cannon Shop UI 를 Off 시킬 화면 상단 비율

    //Cannon Setting Multiple ( total : 24 )

    public static float[] CANNON_BACK_LEVEL = { 0.6f, 0.8f, 1.0f, 1.2f, 1.4f };
    /// <summary>
    /// Like CANNON_BACK_LEVEL above, each of these arrays holds five values, for indexes 0 to 4.
    /// FAST and POISON fall as the index rises, and the others rise.
    /// </summary>
    public static float[] CANNON_STUN_LEVEL = { 0.7f, 0.9f, 1.1f, 1.3f, 1.5f };
    public static float[] CANNON_FAST_LEVEL = { 1.6f, 1.4f, 1.2f, 1.0f, 0.8f };
    public static float[] CANNON_SPLASH_LEVEL = { 0.4f, 0.5f, 0.6f, 0.7f, 0.8f };
    public static float[] CANNON_LAZER_LEVEL = { 0.5f, 0.6f, 0.7f, 0.8f, 0.9f };
    public static float[] CANNON_POISON_LEVEL = { 2.0f, 1.6f, 1.3f, 1.0f, 0.7f };

    public static int[] CANNON_AGGRO_LEVEL = {1,2,3,4,5};
    public static int[] CANNON_LINE_LEVEL = {2,3,4,5,6};

    // Level Setting ( Range , Amount )

    public static int[,] LEVEL_RANGE_AND_AMOUNT =  {{10,3},{50,4},{150,5},{400,6},{700,7},{900,8},{1000,9},{1400,10},{1700,11},{2000,12} };			// 스코어에 따른 레벨 결정을 위한 총 레벨의 범위
    
    // Level Setting ( Enemy Procreation Term )

    public static int BUG_UP_IN_WAVE = 1;							// Wave 가 끝나면 현재 레벨에서 추가되는 총수
    public static int BUG_COME_ONCE = 5;							// 한번에 몇 마리씩 나오는 지

    // Level Setting ( Level Uping Term )

    public static int CHANGE_LEVER_UNIT = 10;						// 밸런싱 유닛
    /// <summary>
    /// Ten rows, one for each row of LEVEL_RANGE_AND_AMOUNT above, whose range climbs from 10 to
    /// 2000 while its amount goes from 3 to 12, one more per row. Every row here puts its whole
    /// weight of 10 in the first of four columns.
    /// </summary>
    public static int[,] LEVEL_RATE_BUG =    {{10,0,0,0},{10,0,0,0},{10,0,0,0},{10,0,0,0},{10,0,0,0},
                                               {10,0,0,0},{10,0,0,0},{10,0,0,0},{10,0,0,0},{10,0,0,0}};		// 총 레벨의 범위에 따른 몬스터 종류별 확률 (LEVEL_AMOUNT_RANGE row값 까지만 정의)

    // Level Setting ( Procreation Flower )

    public static int[] FIRST_CREATE_FLOWER_WATER = {50,50,50,50,50,50};								// 첫 꽃을 만들기 위해 필요한 물
    /// <summary>
    /// Six starting costs, matching the six rows of FLOWER_UPGRADE_WATER below. Each of those rows
    /// holds four costs from 200 to 350 in steps of 50.
    /// </summary>
    public static int CREATE_FLOWER_RISE_WATER = 100;                                                   // 꽃을 더 만들기 위해 필요한 추가 물

    // Flower Mapping Setting ( Row , Column )

    public static int GRID_WIDTH = 7;
    /// <summary>
    /// The grid is 7 by 9, 63 cells in all.
    /// </summary>
    public static int GRID_HEIGHT = 9;
    public static float FIRST_COLLIDER_X = 0.03f;					// Mapping 하기 위해 필요한 꽃의 Collider 의 X 스케일
    public static int FIRST_WHITE_RANGE = 5;                        // 기본꽃의 시작 도감 범위
    public static float SEED_TERM = 2f;							    // Seed 가 나온 후 다음 Seed가 필요한 시간
    public static int FIRST_FLOWER_HP = 5;							// 일반 꽃의 시초 HP
    public static float GAUGE_FULL_WIDTH = 86f;						// 게이지의 가득 찼을 때 Width

    // Shop 

    public static int FIRST_WATER = 150;                            // 시작 물
    public static int BUG_GAIN_WATER = 50;                          // 몬스터로 부터 얻는 물의 양 

    // Flower

    public static int FLOWER_HEAL_WATER = 40;                       // 치유 식물의 힐량

    //Flower Kind Setting

    public static int GENERAL_FLOWER_LAYER = -1;					// 일반 식물의 오더
    public static int SELECT_FLOWER_LAYER = 2;					    // 특수 식물의 오더 

    public static float FLOWER_POSITION_STANDARD = 0.001f;			// SETTurn해주기 위해 필요한 Standard

    //Upgrade

    public static int[,] FLOWER_UPGRADE_WATER = {   {200, 250, 300, 350}, {200, 250, 300, 350},
                                         {200, 250, 300, 350}, {200, 250, 300, 350},
                                         {200, 250, 300, 350}, {200, 250, 300, 350}};   //업그레이드에 필요한 물

    // Time

    public static float WHITE_FLOWER_DAMAGE_DELAY = 7f;             // 흰 꽃 Damage 주기
    /// <summary>
    /// WHITE_FLOWER_DAMAGE_DELAY above is both the time between white-flower hits and the base from
    /// which the wait left after a pause is worked out.
    /// </summary>
    public static float GAME_OVER_STOP_DELAY = 0.5f;                // GameOver 후 Game 멈추는 시간

    // Bug

    // Bug Setting Multiple  ( total : 33 )

    public static float FAST_SPEED = 2f;                            // 몬스터 빠른 속도 승수
    public static float FIRST_BUG_SCALE = 0.11f;					// 몬스터의 시초 스켈일
    public static float FIRST_FLOWER_SCALE = 0.7f;					// 몬스터의 Flower Intereaction 을 위한 시초 스케일

    // Cannon

    public static float AGGRO_ATTACK_DELAY = 5f;                    // Aggro 기본 공격 속도

    // Flower

    public static int BOSS_MAKE_BUG = 5;                           // 보스 식물 생성 주기
    public static float FLOWER_RANDOM_MOVE_RANGE = 0.2f;            // 이동 식물의 이동 간격   
    public static int FIRST_MOTHER_HP = 3;					    // 처음 MotherFlower HP
    public static int MOTHER_HEAL_WATER = 500;					    // 어머니 치료 용 물
}
