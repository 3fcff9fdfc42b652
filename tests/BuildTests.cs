/*
 * Checks the inventory's starting set, that buying a themed character survives a fresh start with
 * that character's bow, armor and helmet equipped, and that the texture atlas pools its texture
 * data and drops its material when returned.
 */
using DragonBones;
using UnityEngine;
using Xunit;

public class BuildTests : TestHost
{
    static InventoryController StartInventory()
    {
        Scene("Inventory", () => new GameObject("Managers").AddComponent<InventoryController>());
        return InventoryController.instance;
    }

    [Fact]
    public void InventoryGrantsStandardSetAndThemedCharacterBringsItsGear()
    {
        InventoryController inventory = StartInventory();
        Assert.Equal(CharacterType.Standard, inventory.CurrentCharacter);
        Assert.Contains(BowType.Standard, inventory.OwnedBows);
        Assert.Contains(ShieldType.Standard, inventory.OwnedShields);

        inventory.CharacterBought(CharacterType.Janissary);

        // The second controller is built after Engine.Reset, so these asserts read what
        // CharacterBought left behind rather than the first instance.
        Engine.Reset();
        inventory = StartInventory();
        Assert.Equal(CharacterType.Janissary, inventory.CurrentCharacter);
        Assert.Equal(BowType.Janissary, inventory.CurrentBow);
        Assert.Equal(ArmorType.Janissary, inventory.CurrentArmor);
        Assert.Equal(HelmetType.Janissary, inventory.CurrentHelmet);
        Assert.Contains(CharacterType.Janissary, inventory.OwnedCharacters);
    }

    [Fact]
    public void TextureAtlasHandsOutPooledTextureDataAndClearingDropsMaterial()
    {
        UnityTextureAtlasData atlas = BaseObject.BorrowObject<UnityTextureAtlasData>();
        atlas.texture = new Material();
        TextureData first = atlas.GenerateTextureData();
        Assert.IsType<UnityTextureData>(first);
        first.ReturnToPool();
        // Getting the same object back after ReturnToPool shows GenerateTextureData borrows from
        // the pool.
        Assert.Same(first, atlas.GenerateTextureData());

        atlas.ReturnToPool();
        Assert.Null(atlas.texture);
    }
}
