/*
 * Maps the leading characters of a raw protocol packet to a readable message name, using one
 * lookup table for traffic from the server and another for traffic from the client. Decode picks
 * the table by direction and scans it from the top, returning the name of the first code that the
 * packet text starts with, or "Unknown" when none match. Because the first hit wins, the position
 * of each entry in its table decides which name a packet gets, so shared prefixes are resolved
 * purely by order. Both tables are static and only read, so calls need no setup and share no
 * changing state.
 */
namespace DofusRetroSniffer.Protocol;

/// <summary>
/// Dofus Retro protocol message decoder.
/// </summary>
public static class DofusProtocol
{
    /// <summary>
    /// Codes sent by the server, scanned top to bottom by Decode. Entries are grouped by code
    /// length: four characters first, then three, two and one. That way a longer code is tested
    /// before any shorter code that is its prefix. For "GM|-5", "GM|-" is reached before "GM" and
    /// gives GameMovementRemove, while "GM|+5" misses it and falls through to GameMovement;
    /// likewise "Ee-" is tested before "Ee". The one-character codes "p", "q", "M" and "k" come
    /// last because they match any packet starting with that letter. "rping" sits after them yet is
    /// still reached, as no earlier code begins with "r".
    /// </summary>
    private static readonly (string Code, string Name)[] ServerMessages =
    [
        // Basics
        ("BAIC", "BasicsAuthorizedInterfaceClose"), ("BAIO", "BasicsAuthorizedInterfaceOpen"),
        // Guild infos
        ("gITM", "GuildInfosTaxCollectorsMovement"), ("gITP", "GuildInfosTaxCollectorsPlayers"),
        ("gITp", "GuildInfosTaxCollectorsAttackers"),
        // Exchange
        ("EHSE", "ExchangeSearchError"), ("EHSK", "ExchangeSearchSuccess"),
        ("EHM+", "ExchangeBigStoreTypeItemsMovementAdd"), ("EHM-", "ExchangeBigStoreTypeItemsMovementRemove"),
        ("EHm+", "ExchangeBigStoreItemsMovementAdd"), ("EHm-", "ExchangeBigStoreItemsMovementRemove"),
        ("EHj+", "ExchangeCrafterReferenceAdd"), ("EHj-", "ExchangeCrafterReferenceRemove"),
        // Game
        ("GM|-", "GameMovementRemove"),
        // Basics
        ("BAE", "BasicsAuthorizedCommandError"), ("BAT", "BasicsAuthorizedCommandSuccess"),
        ("BAL", "BasicsAuthorizedLine"), ("BAP", "BasicsAuthorizedCommandPrompt"),
        ("BAC", "BasicsAuthorizedCommandClear"), ("BWE", "BasicsWhoIsError"), ("BWK", "BasicsWhoIsSuccess"),
        ("BP+", "BasicsSubscriberRestrictionAdd"), ("BP-", "BasicsSubscriberRestrictionRemove"),
        // Account
        ("AlK", "AccountLoginSuccess"), ("AlE", "AccountLoginError"),
        ("ALE", "AccountCharactersListError"), ("ALK", "AccountCharactersListSuccess"),
        ("AxE", "AccountServersListError"), ("AxK", "AccountServersListSuccess"),
        ("AAE", "AccountCharacterAddError"), ("AAK", "AccountCharacterAddSuccess"),
        ("ATE", "AccountTicketResponseError"), ("ATK", "AccountTicketResponseSuccess"),
        ("AXE", "AccountSelectServerError"), ("AXK", "AccountSelectServerSuccess"),
        ("AYK", "AccountSelectServerPlainSuccess"),
        ("ASE", "AccountCharacterSelectedError"), ("ASK", "AccountCharacterSelectedSuccess"),
        ("AGE", "AccountGiftStoredError"), ("AGK", "AccountGiftStoredSuccess"),
        ("APE", "AccountCharacterNameGeneratedError"), ("APK", "AccountCharacterNameGeneratedSuccess"),
        ("ADE", "AccountCharacterDeleteError"), ("ADK", "AccountCharacterDeleteSuccess"),
        ("AM?", "AccountCharacterMigrationAskConfirm"), ("AME", "AccountCharacterMigrationError"),
        ("AMK", "AccountCharacterMigrationSuccess"),
        // Game
        ("GCE", "GameCreateError"), ("GCK", "GameCreateSuccess"),
        ("GIC", "GamePlayersCoordinates"), ("GIE", "GameEffect"), ("GIe", "GameClearAllEffect"), ("GIP", "GamePVP"),
        ("GDM", "GameMapData"), ("GDK", "GameMapLoaded"), ("GDC", "GameCellData"), ("GDZ", "GameZoneData"),
        ("GDO", "GameCellObject"), ("GDF", "GameFrameObject2"), ("GDE", "GameFrameObjectExternal"),
        ("GdO", "GameFightChallengeUpdateError"), ("GdK", "GameFightChallengeUpdateSuccess"),
        ("GTS", "GameTurnStart"), ("GTF", "GameTurnFinish"), ("GTL", "GameTurnList"),
        ("GTM", "GameTurnMiddle"), ("GTR", "GameTurnReady"),
        ("GAS", "GameActionsStart"), ("GAF", "GameActionsFinish"),
        // Chat
        ("cME", "ChatMessageError"), ("cMK", "ChatMessageSuccess"),
        ("cC+", "ChatSubscribeChannelAdd"), ("cC-", "ChatSubscribeChannelRemove"),
        // Dialog
        ("DCE", "DialogCreateError"), ("DCK", "DialogCreateSuccess"),
        // Infos
        ("ILS", "InfosLifeRestoreTimerStart"), ("ILF", "InfosLifeRestoreTimerFinish"),
        // Spells
        ("SLo", "SpellsChangeOption"), ("SUE", "SpellsUpgradeSpellError"), ("SUK", "SpellsUpgradeSpellSuccess"),
        ("SF+", "SpellsSpellForgetShow"), ("SF-", "SpellsSpellForgetClose"),
        // Items
        ("ODE", "ItemsDropError"), ("ODK", "ItemsDropSuccess"),
        ("OAE", "ItemsAddError"), ("OAK", "ItemsAddSuccess"),
        ("OS+", "ItemsItemSetAdd"), ("OS-", "ItemsItemSetRemove"),
        // Friends/Enemies
        ("FAE", "FriendsAddFriendError"), ("FAK", "FriendsAddFriendSuccess"),
        ("FDE", "FriendsRemoveFriendError"), ("FDK", "FriendsRemoveFriendSuccess"),
        ("iAE", "EnemiesAddEnemyError"), ("iAK", "EnemiesAddEnemySuccess"),
        ("iDE", "EnemiesRemoveEnemyError"), ("iDK", "EnemiesRemoveEnemySuccess"),
        // Key
        ("KKE", "KeyKeyError"), ("KKK", "KeyKeySuccess"),
        // Exchange
        ("ERE", "ExchangeRequestError"), ("ERK", "ExchangeRequestSuccess"),
        ("EVE", "ExchangeLeaveError"), ("EVK", "ExchangeLeaveSuccess"),
        ("ECE", "ExchangeCreateError"), ("ECK", "ExchangeCreateSuccess"),
        ("EcE", "ExchangeCraftError"), ("EcK", "ExchangeCraftSuccess"),
        ("EME", "ExchangeLocalMovementError"), ("EMK", "ExchangeLocalMovementSuccess"),
        ("EmE", "ExchangeLocalDistantError"), ("EmK", "ExchangeLocalDistantSuccess"),
        ("ErE", "ExchangeCoopMovementError"), ("ErK", "ExchangeCoopMovementSuccess"),
        ("EpE", "ExchangePayMovementError"), ("EpK", "ExchangePayMovementSuccess"),
        ("EsE", "ExchangeStorageMovementError"), ("EsK", "ExchangeStorageMovementSuccess"),
        ("EiE", "ExchangePlayerShopMovementError"), ("EiK", "ExchangePlayerShopMovementSuccess"),
        ("Ee-", "ExchangeMountStorageRemove"),
        ("ESE", "ExchangeSellError"), ("ESK", "ExchangeSellSuccess"),
        ("EBE", "ExchangeBuyError"), ("EBK", "ExchangeBuySuccess"),
        ("EHL", "ExchangeBigStoreTypeItemsList"), ("EHl", "ExchangeBigStoreItemsList"),
        ("EHP", "ExchangeBigStoreItemMiddlePriceInBigStore"),
        // Houses
        ("hL+", "HousesListAdd"), ("hL-", "HousesListRemove"),
        ("hSE", "HousesSellError"), ("hSK", "HousesSellSuccess"),
        ("hBE", "HousesBuyError"), ("hBK", "HousesBuySuccess"),
        // Storages
        ("sL+", "StoragesListAdd"), ("sL-", "StoragesListRemove"),
        // Emotes
        ("eUE", "EmotesUseError"), ("eUK", "EmotesUseSuccess"),
        // Documents
        ("dCE", "DocumentsCreateError"), ("dCK", "DocumentsCreateSuccess"),
        // Guild
        ("gCE", "GuildCreateError"), ("gCK", "GuildCreateSuccess"),
        ("gIG", "GuildInfosGeneral"), ("gIM", "GuildInfosMembers"), ("gIB", "GuildInfosBoosts"),
        ("gIF", "GuildInfosMountPark"), ("gIH", "GuildInfosHouses"),
        ("gJE", "GuildJoinError"), ("gJK", "GuildJoinSuccess"), ("gJC", "GuildJoinDistantSuccess"),
        ("gJR", "GuildRequestLocal"), ("gJr", "GuildRequestDistant"),
        ("gKE", "GildBanError"), ("gKK", "GildBanSuccess"),
        ("gHE", "GildHireTaxCollectorError"), ("gHK", "GildHireTaxCollectorSuccess"),
        // Conquest
        ("CIJ", "ConquestPrismInfosJoined"), ("CIV", "ConquestPrismInfosClosing"),
        ("CP+", "ConquestPrismFightAddPlayerAdd"), ("CP-", "ConquestPrismFightAddPlayerRemove"),
        ("Cp+", "ConquestPrismFightAddEnemyAdd"), ("Cp-", "ConquestPrismFightAddEnemyRemove"),
        // Party
        ("PIE", "PartyInviteError"), ("PIK", "PartyInviteSuccess"),
        ("PCE", "PartyCreateError"), ("PCS", "PartyCreateSuccess"),
        ("PFE", "PartyFollowError"), ("PFK", "PartyFollowSuccess"),
        // Mount
        ("ReE", "MountEquipError"), ("Re+", "MountEquipSuccess"), ("Re-", "MountUnequip"),
        // AKS
        ("HC", "AksHelloConnect"), ("HG", "AksHelloGame"),
        // Basics
        ("BN", "BasicsNothing"), ("BT", "BasicsTime"), ("BD", "BasicsDate"), ("BC", "BasicsFileCheck"),
        ("Bp", "BasicsAveragePing"),
        // Account
        ("Ac", "AccountCommunity"), ("Ad", "AccountPseudo"), ("As", "AccountStats"),
        ("AN", "AccountNewLevel"), ("AR", "AccountRestrictions"), ("AH", "AccountHosts"),
        ("Ar", "AccountRescue"), ("Ag", "AccountGiftsList"), ("Aq", "AccountQueue"),
        ("Af", "AccountNewQueue"), ("AV", "AccountRegionalVersion"), ("AK", "AccountKey"),
        ("AQ", "AccountSecretQuestion"), ("AF", "AccountFriendServerList"),
        ("Am", "AccountMiniClipInfo"),
        // Game
        ("GJ", "GameJoin"), ("GP", "GamePositionStart"), ("GR", "GameReady"), ("GS", "GameStartToPlay"),
        ("GE", "GameEnd"), ("GM", "GameMovement"), ("Gc", "GameChallenge"), ("Gt", "GameTeam"),
        ("GV", "GameLeave"), ("Gf", "GameFlag"), ("Gd", "GameFightChallenge"), ("GX", "GameExtraClip"),
        ("Go", "GameFightOption"), ("GO", "GameGameOver"), ("GA", "GameActions"),
        // Chat
        ("cs", "ChatServerMessage"), ("cS", "ChatSmiley"),
        // Dialog
        ("DA", "DialogCustomAction"), ("DQ", "DialogQuestion"), ("DV", "DialogLeave"), ("DP", "DialogPause"),
        // Infos
        ("IM", "InfosInfoMaps"), ("IC", "InfosCompass"), ("IH", "InfosInfoCoordinatesPHighlight"),
        ("Im", "InfosMessage"), ("IQ", "InfosQuantity"),
        // Spells
        ("SL", "SpellsList"), ("SB", "SpellsSpellBoost"),
        // Items
        ("Oa", "ItemsAccessories"), ("OC", "ItemsChange"), ("OR", "ItemsRemove"),
        ("OQ", "ItemsQuantity"), ("OM", "ItemsMovement"), ("OT", "ItemsTool"),
        ("Ow", "ItemsWeight"), ("OK", "ItemsItemUseCondition"), ("OF", "ItemsItemFound"),
        // Friends/Enemies
        ("FL", "FriendsFriendsList"), ("FS", "FriendsSpouse"), ("FO", "FriendsNotifyChange"),
        ("iL", "EnemiesEnemiesList"),
        // Key
        ("KC", "KeyCreate"), ("KL", "KeyLeave"),
        // Job
        ("JS", "JobSkills"), ("JX", "JobXP"), ("JN", "JobLevel"), ("JR", "JobRemove"), ("JO", "JobOptions"),
        // Exchange
        ("EK", "ExchangeReady"), ("EW", "ExchangeCraftPublicMode"),
        ("Ee", "ExchangeMountStorageAdd"), ("Ef", "ExchangeMountPark"), ("Ew", "ExchangeMountPods"),
        ("EL", "ExchangeList"), ("Eq", "ExchangeAskOfflineExchange"),
        ("EA", "ExchangeCraftLoop"), ("Ea", "ExchangeCraftLoopEnd"),
        // Houses
        ("hP", "HousesProperties"), ("hX", "HousesLockedProperty"), ("hC", "HousesCreate"),
        ("hV", "HousesLeave"), ("hG", "HousesGuildInfos"),
        // Storages
        ("sX", "StoragesLockedProperty"),
        // Emotes
        ("eL", "EmotesList"), ("eA", "EmotesAdd"), ("eR", "EmotesRemove"), ("eD", "EmotesDirection"),
        // Documents
        ("dV", "DocumentsLeave"),
        // Guild
        ("gn", "GuildNew"), ("gS", "GuildStats"), ("gV", "GuildLeave"),
        ("gA", "GildTaxCollectorAttacked"), ("gT", "GildTaxCollectorInfo"), ("gU", "GildUserInterfaceOpen"),
        // Waypoints/Subway
        ("WC", "WaypointsCreate"), ("WV", "WaypointsLeave"), ("WU", "WaypointsUseError"),
        ("Wc", "SubwayCreate"), ("Wv", "SubwayLeave"), ("Wu", "SubwayUseError"),
        ("Wp", "SubwayPrismCreate"), ("Ww", "SubwayPrismLeave"),
        // Areas
        ("al", "SubareasList"), ("am", "SubareasAlignmentModification"),
        // Conquest
        ("aM", "ConquestAreaAlignmentChanged"), ("CB", "ConquestConquestBonus"),
        ("CA", "ConquestPrismAttacked"), ("CS", "ConquestPrismSurvived"), ("CD", "ConquestPrismDead"),
        ("CW", "ConquestWorldData"), ("Cb", "ConquestConquestBalance"),
        // Specialization
        ("ZS", "SpecializationSet"), ("ZC", "SpecializationChange"),
        // Fights
        ("fC", "FightsCount"), ("fL", "FightsList"), ("fD", "FightsDetails"),
        // Tutorial
        ("TC", "TutorialCreate"), ("TT", "TutorialShowTip"), ("TB", "TutorialGameBegin"),
        // Quests
        ("QL", "QuestsList"), ("QS", "QuestsStep"),
        // Party
        ("PL", "PartyLeader"), ("PR", "PartyRefuse"), ("PA", "PartyAccept"),
        ("PV", "PartyLeave"), ("PM", "PartyMovement"),
        // Mount
        ("Rx", "MountXP"), ("Rn", "MountName"), ("Rd", "MountData"), ("Rp", "MountMountPark"),
        ("RD", "MountMountParkBuy"), ("Rv", "MountLeave"), ("Rr", "MountRidingState"),
        // AKS
        ("p", "AksPong"), ("q", "AksQuickPong"), ("M", "AksServerMessage"),
        ("k", "AksServerWillDisconnect"), ("rping", "AksRPing"),
    ];

    /// <summary>
    /// Codes sent by the client, scanned the same way. A code may appear in both tables with a
    /// different name, such as "AM?" or "EHl", so the direction passed to Decode decides which
    /// meaning is used. Here too each longer code must precede its shorter prefixes: "ALf" before
    /// "AL", "GP*" before "GP", "hG+" and "hG-" before "hG", and "gITV" before "gIT". With "hG+12"
    /// the result is HousesShare, while "hG12" reaches "hG" and gives HousesState. A new entry must
    /// be placed above any existing entry that is a prefix of it, or it will never be returned.
    /// </summary>
    private static readonly (string Code, string Name)[] ClientMessages =
    [
        // AKS - order matters: longer prefixes must come before shorter ones
        ("qping", "AksQuickPing"), ("rpong", "AksRPong"), ("ping", "AksPing"),
        ("gITV", "GuildLeaveTaxInterface"),
        ("BaM", "BasicsAuthorizedMoveCommand"), ("BaK", "BasicsAuthorizedKickCommand"),
        ("BYA", "BasicsAway"), ("BYI", "BasicsInvisible"),
        ("ALf", "AccountGetCharactersForced"), ("AM-", "AccountDeleteCharacterMigration"),
        ("AM?", "AccountAskCharacterMigration"),
        ("GP*", "GameAskDisablePVPMode"), ("GKK", "GameActionAck"), ("GKE", "GameActionCancel"),
        ("Gdi", "GameShowFightChallengeTarget"),
        ("FJF", "FriendsJoinFriend"), ("FJC", "FriendsCompass"),
        ("cC+", "ChatRequestSubscribeChannelAdd"), ("cC-", "ChatRequestSubscribeChannelRemove"),
        ("EMO", "ExchangeMovementItems"), ("EMG", "ExchangeMovementKamas"),
        ("EMR", "ExchangeRepeatCraft"), ("EMr", "ExchangeStopRepeatCraft"),
        ("EHT", "ExchangeBigStoreType"), ("EHl", "ExchangeBigStoreItemList"),
        ("EHB", "ExchangeBigStoreBuy"), ("EHS", "ExchangeBigStoreSearch"),
        ("EHP", "ExchangeGetItemMiddlePriceInBigStore"), ("EJF", "ExchangeGetCrafterForJob"),
        ("Erp", "ExchangePutInShedFromInventory"), ("Erg", "ExchangePutInInventoryFromShed"),
        ("Erc", "ExchangePutInCertificateFromShed"), ("ErC", "ExchangePutInShedFromCertificate"),
        ("Efp", "ExchangePutInMountParkFromShed"), ("Efg", "ExchangePutInShedFromMountPark"),
        ("Eff", "ExchangeKillMountInPark"), ("Erf", "ExchangeKillMount"),
        ("hG+", "HousesShare"), ("hG-", "HousesUnShare"),
        ("gJR", "GuildInvite"), ("gJK", "GuildAcceptInvitation"), ("gJE", "GuildRefuseInvitation"),
        ("gIG", "GuildGetInfosGeneral"), ("gIM", "GuildGetInfosMembers"), ("gIB", "GuildGetInfosBoosts"),
        ("gIT", "GuildGetInfosTaxCollector"), ("gIF", "GuildGetInfosMountPark"), ("gIH", "GuildGetInfosGuildHouses"),
        ("gTJ", "GuildJoinTaxCollector"), ("gTV", "GuildLeaveTaxCollector"),
        ("CIJ", "ConquestPrismInfosJoin"), ("CIV", "ConquestPrismInfosLeave"),
        ("CFJ", "ConquestPrismFightJoin"), ("CFV", "ConquestPrismFightLeave"),
        ("CWJ", "ConquestWorldInfosJoin"), ("CWV", "ConquestWorldInfosLeave"),
        ("CFS", "ConquestSwitchPlaces"),
        // Basics
        ("BA", "BasicsAuthorizedCommand"), ("BW", "BasicsWhoIs"), ("BQ", "BasicsKick"),
        ("BD", "BasicsGetDate"), ("BC", "BasicsFileCheckAnswer"), ("BK", "BasicsSanctionMe"),
        ("Bp", "BasicsRequestAveragePing"),
        // Chat
        ("BM", "ChatSend"), ("BR", "ChatReportMessage"), ("BS", "ChatUseSmiley"),
        // Account
        ("AL", "AccountGetCharacters"), ("Ax", "AccountGetServersList"), ("AX", "AccountSetServer"),
        ("AF", "AccountSearchForFriend"), ("AS", "AccountSetCharacter"), ("AA", "AccountAddCharacter"),
        ("AD", "AccountDeleteCharacter"), ("AR", "AccountResetCharacter"), ("AB", "AccountBoost"),
        ("AT", "AccountSendTicket"), ("Ar", "AccountRequestRescue"), ("Ag", "AccountGetGifts"),
        ("AG", "AccountAttributeGiftToCharacter"), ("Af", "AccountQueuePosition"),
        ("AP", "AccountGetRandomCharacterName"), ("Ak", "AccountUseKey"), ("AV", "AccountRequestRegionalVersion"),
        ("Ai", "AccountSendIdentity"), ("AM", "AccountValidCharacterMigration"), ("Ap", "AccountConfiguredPort"),
        // Game
        ("GC", "GameCreate"), ("GQ", "GameRequestLeave"), ("Gp", "GameSetPlayerPosition"),
        ("GR", "GameRequestReady"), ("GD", "GameGetMapData"), ("GI", "GameGetExtraInformations"),
        ("Gt", "GameTurnEnd"), ("GT", "GameTurnOk"), ("GP", "GameEnabledPVPMode"),
        ("GF", "GameFreeMySoul"), ("Gf", "GameSetFlag"), ("GA", "GameActionsSendActions"),
        // Dialog
        ("DB", "DialogBeginning"), ("DC", "DialogCreate"), ("DV", "DialogRequestLeave"), ("DR", "DialogResponse"),
        // Infos
        ("IM", "InfosGetMaps"), ("Ir", "InfosSendScreenInfo"),
        // Spells
        ("SM", "SpellsMoveToUsed"), ("SB", "SpellsBoost"), ("SF", "SpellsForget"),
        // Items
        ("OM", "ItemsRequestMovement"), ("OD", "ItemsDrop"), ("Od", "ItemsDestroy"),
        ("Ou", "ItemsUseConfirm"), ("OU", "ItemsUseNoConfirm"), ("Ox", "ItemsDissociate"),
        ("Os", "ItemsSetSkin"), ("Of", "ItemsFeed"),
        // Friends/Enemies
        ("FL", "FriendsGetFriendsList"), ("FA", "FriendsAddFriend"), ("FD", "FriendsRemoveFriend"),
        ("FJ", "FriendsJoin"), ("FO", "FriendsSetNotifyWhenConnect"),
        ("iL", "EnemiesGetEnemiesList"), ("iA", "EnemiesAddEnemy"), ("iD", "EnemiesRemoveEnemy"),
        // Key
        ("KV", "KeyRequestLeave"), ("KK", "KeySendKey"),
        // Job
        ("JO", "JobChangeJobStats"),
        // Exchange
        ("EV", "ExchangeLeave"), ("ER", "ExchangeRequest"), ("Es", "ExchangeShop"),
        ("EA", "ExchangeAccept"), ("EK", "ExchangeRequestReady"),
        ("EP", "ExchangeMovementPay"), ("ES", "ExchangeMovementSell"), ("EB", "ExchangeMovementBuy"),
        ("EQ", "ExchangeOfflineExchange"), ("Eq", "ExchangeRequestAskOfflineExchange"),
        ("EW", "ExchangeSetPublicMode"), ("EL", "ExchangeReplayCraft"),
        // Houses
        ("hQ", "HousesKick"), ("hV", "HousesRequestLeave"), ("hS", "HousesSell"),
        ("hB", "HousesBuy"), ("hG", "HousesState"),
        // Emotes
        ("eU", "EmotesUseEmote"), ("eD", "EmotesSetDirection"),
        // Documents
        ("dV", "DocumentsRequestLeave"),
        // Guild
        ("gC", "GuildCreate"), ("gV", "GuildRequestLeave"), ("gK", "GuildBan"),
        ("gP", "GuildChangeMemberProfile"), ("gB", "GuildBoostCharacteristic"), ("gb", "GuildBoostSpell"),
        ("gH", "GuildHireTaxCollector"), ("gF", "GuildRemoveTaxCollector"),
        ("gh", "GuildTeleportToGuildHouse"), ("gf", "GuildTeleportToGuildFarm"),
        // Waypoints/Subway
        ("WV", "WaypointsRequestLeave"), ("WU", "WaypointsUse"),
        ("Wv", "SubwayRequestLeave"), ("Wu", "SubwayUse"),
        ("Ww", "SubwayRequestPrismLeave"), ("Wp", "SubwayPrismUse"),
        // Conquest
        ("CB", "ConquestGetAlignedBonus"), ("Cb", "ConquestRequestBalance"),
        // Fights
        ("fL", "FightsGetList"), ("fD", "FightsGetDetails"), ("fS", "FightsBlockSpectators"),
        ("fP", "FightsBlockJoinerExceptParty"), ("fN", "FightsBlockJoiner"), ("fH", "FightsNeedHelp"),
        // Tutorial
        ("TV", "TutorialEnd"),
        // Quests
        ("QL", "QuestGetList"), ("QS", "QuestGetStep"),
        // Party
        ("PI", "PartyInvite"), ("PR", "PartyRefuseInvitation"), ("PA", "PartyAcceptInvitation"),
        ("PV", "PartyRequestLeave"), ("PF", "PartyRequestFollow"), ("PW", "PartyWhere"), ("PG", "PartyFollowAll"),
        // Mount
        ("Rn", "MountRename"), ("Rf", "MountFree"), ("Rx", "MountSetXP"), ("Rr", "MountRide"),
        ("Rd", "MountRequestData"), ("Rp", "MountParkMountData"), ("Ro", "MountRemoveObjectInPark"),
        ("Rs", "MountMountParkSell"), ("Rb", "MountRequestMountParkBuy"), ("Rv", "MountRequestLeave"),
        ("Rc", "MountCastrate"),
    ];

    /// <summary>
    /// Decodes the Dofus message code from raw data.
    /// </summary>
    public static string Decode(string rawData, bool isIncoming)
    {
        // True means the packet came from the server. Only the chosen table is searched, so a
        // client packet whose code exists only in ServerMessages still yields "Unknown".
        var table = isIncoming ? ServerMessages : ClientMessages;
        // Linear scan in declaration order that stops at the first match. Cost grows with the
        // table size, and an entry listed below a shorter prefix of itself, or a repeated code, is
        // never the one returned.
        foreach (var (code, name) in table)
        {
            // Ordinal comparison is case-sensitive and ignores culture, which the tables rely on:
            // "GIE" (GameEffect) and "GIe" (GameClearAllEffect) differ only in case, as do "EHM+"
            // and "EHm+". The code must match at the very start of rawData, and any text after it
            // is ignored, so "GIE123|x" still returns GameEffect. rawData must not be null, since
            // calling StartsWith on a null reference throws NullReferenceException.
            if (rawData.StartsWith(code, StringComparison.Ordinal))
                return name;
        }
        // Reached when no code is a prefix of rawData. This includes the empty string: every code
        // in both tables has at least one character, and an empty string starts with none of them.
        // No table entry is named "Unknown", so this value never collides with a real message
        // name.
        return "Unknown";
    }
}
