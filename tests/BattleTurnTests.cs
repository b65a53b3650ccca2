using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using SelroVan.GameData;
using Xunit;

/// <summary>A battle of Chapter1_Mission1 played through the game's own GameLogic against the local server.</summary>
public class BattleTurnTests : EngineTest
{
    const string Level = "Chapter1_Mission1";

    [Fact]
    public void TheHeroEquipsShootsMovesAndEndsItsTurnThenTheAIPlays()
    {
        LoadBattle();
        GameLogic game = GameLogic.Instance();
        Unit hero = game.GetCurrentUnit();
        Assert.Equal(4, game.GetUnits().Count);
        Assert.True(hero.IsMainHero() && !hero.IsControllerByAi());
        Assert.Equal(2, hero.GetActionsLeft());

        // equip the weapon card into slot 0, then shoot the one enemy in its line of fire
        game.EquipCard(hero.GetHand().FindIndex(c => c.IsEquip()), 0, false);
        Run(2f);
        Assert.NotNull(hero.GetCardFromEquipment(0));
        game.UseEquip(0);
        Run(0.1f);
        var use = (UseCardLogic)game.GetLogicProcessor().GetLogic();
        Unit target = use.GetSelectLogic().GetTargets().Single();
        use.GetSelectLogic().UnitSelected(0);
        use.GetSelectLogic().UnitSelected(0);
        Run(3f);
        Assert.Null(game.GetLogicProcessor().GetLogic());
        Assert.Equal(0, hero.GetActionsLeft());
        Assert.Equal(hero.GetCardFromEquipment(0).ammoCapacity - 1, hero.GetEquipment()[0].ammoCapacity);
        Assert.Equal(target.GetServerUnit().health, target.GetHealth().health);

        // without actions a move is refused and the hero stays where the server has it
        Cell start = hero.GetCell();
        game.UseCard(hero.GetHand().FindIndex(c => c.IsMove()), true);
        Run(0.1f);
        Cell next = start.GetAllNeighbours().First(c => !c.isBusy);
        Click(next); Click(next);
        Run(2f);
        Click(next.GetAllNeighbours().First());
        Run(2f);
        Assert.Same(start, hero.GetCell());

        // end turn: the AI's creeps walk towards the hero
        Vector3[] before = game.GetUnits().Select(u => u.GetTransform().position).ToArray();
        game.PassTurn();
        Run(10f);
        Assert.Contains(game.GetUnits(), u => u.IsEnemy() && u.GetTransform().position != before[game.GetUnits().IndexOf(u)]);
    }

    static void Click(Cell cell)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(cell.transform.position);
        Input.ClickMouseButton(0);
        Engine.Run(0.1f);
    }

    /// <summary>The level scene as the host sets it up.</summary>
    static void LoadBattle()
    {
        Scenes.Register(true);
        SceneManager.LoadScene(Level);
        Engine.Run(1f);
    }
}
