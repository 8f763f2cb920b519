/// <summary>
/// The shop's categories.
/// </summary>
public enum eShoppingCategory
{
	PACKS,
	FAIRIES,
	LEVELS,
	SPELLS,
	NULL
};

/// <summary>
/// The spells, paid in hearts. GameManager indexes its spell icons with these values.
/// </summary>
public enum eShoppingItemSpells
{
	SPEED_BURST,
	HEART_MAGNET,
	MAGICAL_STRIKE,
	ENCHANTED_BOLT,
	ENERGY_SHIELD,
	AUTO_SHIELD,
	SIRENIX_POWER,
	NUM_ITEMS,
	NULL
};

/// <summary>
/// The fairies for sale, in the order of the shop's fairy sprite frames; the names are eFairy's.
/// </summary>
public enum eShoppingItemFairies
{
	STELLA,
	FLORA,
	AISHA,
	MUSA,
	TECNA,
	NUM_ITEMS
};

/// <summary>
/// The levels for sale, in the order of the shop's level sprite frames; the names are eLevelName's.
/// </summary>
public enum eShoppingItemLevels
{
	SHARK_EYE_MOUNTAIN,
	PILLAR_OF_BALANCE,
	TRACK_05,
	NUM_ITEMS
};

/// <summary>
/// The packs. ShopPanel shows them in the row order 8, 3, 5, 6, 7, 4, 0, 1, 2: the heart packs
/// last, in rows 6 to 8.
/// </summary>
public enum eShoppingItemPacks
{
	HEART_PACK1,
	HEART_PACK2,
	HEART_PACK3,
	GAMER_PACK1,
	HEART_DOUBLER,
	FAIRY_PACK1,
	FAIRY_PACK2,
	SUPER_FAIRY_PACK,
	SUPER_GAMER_PACK,
	NUM_ITEMS
};

/// <summary>
/// Frames of the shop's row bars.
/// </summary>
public enum eShopButtonAnims
{
	UP,
	DOWN
};

/// <summary>
/// Frames of the shop's category logos.
/// </summary>
public enum eShopLogoAnims
{
	PACKS,
	FAIRIES,
	LEVELS,
	SPELLS
};
