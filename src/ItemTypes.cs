/// <summary>
/// The item kinds, in the order of InventoryController's catalogues: the values are array indices
/// (shop slots, sprite arrays) and are stored in the prefs.
/// </summary>
public enum CharacterType { Standard, Janissary, Bogatyr, Templar }

public enum ArrowType { Standard, Flamed, Strong }

public enum BowType { Standard, Bow1, Bow2, Bow3, Bow4, Bow5, SorcererBow, ElvisBow, Chukonu, Janissary, Bogatyr, Templar }

public enum HelmetType { Standard, Helmet1, Helmet2, Helmet3, Helmet4, Helmet5, SorcererHat, ElvisWig, TopHat, Sombrero, GreenHat, FootballHelmet, Janissary, Bogatyr, Templar }

public enum ArmorType { Standard, Armor1, Armor2, Armor3, Armor4, Armor5, SorcererArmor, ElvisArmor, Janissary, Bogatyr, Templar }

public enum ShieldType { Standard, Long, Permeable }
