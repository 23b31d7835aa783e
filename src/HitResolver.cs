public sealed partial class HitResolver {
    /// <summary>
    /// Item flags that count as weapons; ResolveHit pairs these only with the weapon stone masks.
    /// </summary>
    private const ActorFlags WeaponKinds = ActorFlags.Blade | ActorFlags.Blunt | ActorFlags.Polearm | ActorFlags.Ranged;
    /// <summary>
    /// Item flags that count as armor; these pair only with the armor stone masks.
    /// </summary>
    private const ActorFlags ArmorKinds = ActorFlags.Armor | ActorFlags.Shield | ActorFlags.Accessory;
    public HitResolver() {
    }
    public static int[] WeaponLevelBonuses = new int[]{0, 2, 4, 6, 8, 10, 12, 15, 19, 24, 31, 41, 53};
    public static int[] ArmorLevelBonuses = new int[]{0, 1, 2, 3, 4, 5, 6, 8, 11, 15, 20, 27, 37};
    /// <summary>
    /// Success percentages for mid stones, read only at levels 4 to 7, where they are 95, 90, 85
    /// and 80; RollOutcome never reads the first four entries.
    /// </summary>
    private static int[] midChances = new int[]{100, 100, 100, 100, 95, 90, 85, 80};
    /// <summary>
    /// Success percentages for high stones, read at levels 4 to 11; for example, level 9 reads 80,
    /// so a Next(100) result of 0 to 79 succeeds.
    /// </summary>
    private static int[] highChances = new int[]{100, 100, 100, 100, 95, 95, 90, 90, 85, 80, 80, 80};
    private static System.Random random = new System.Random();
    /// <summary>
    /// Maps a stone's source Id to one mask bit; any unlisted Id gives None, which ResolveHit
    /// returns as None without posting a message.
    /// </summary>
    public static HitResolver.PieceFlagMask FlagFromCode(int code) {
        switch (code) {
        case 25610:
            return HitResolver.PieceFlagMask.ArmorLow;
        case 25611:
            return HitResolver.PieceFlagMask.ArmorMid;
        case 25612:
            return HitResolver.PieceFlagMask.ArmorHigh;
        case 25616:
            return HitResolver.PieceFlagMask.WeaponLow;
        case 25617:
            return HitResolver.PieceFlagMask.WeaponMid;
        case 25618:
            return HitResolver.PieceFlagMask.WeaponHigh;
        default:
            return HitResolver.PieceFlagMask.None;
        }
    }
    /// <summary>
    /// Sets the level directly, with no range check, and rebuilds the tooltip text so it shows the
    /// new level.
    /// </summary>
    public static void SetStage(ItemTooltip item, int stage) {
        item.LevelOffset = stage;
        item.BuildText();
    }
    /// <summary>
    /// Checks run in a fixed order, and the first failure posts a localized chat overlay and
    /// returns Rejected, so a kind mismatch is reported before any level cap.
    /// </summary>
    public static HitResolver.PieceFlagResult ResolveHit(ItemTooltip item, ItemTooltip stone) {
        HitResolver.PieceFlagMask mask = FlagFromCode(stone.Source.Id);
        if (mask == HitResolver.PieceFlagMask.None) {
            return HitResolver.PieceFlagResult.None;
        }
        if ((item.Source.Flags & (WeaponKinds | ArmorKinds)) == 0) {
            ChatMessage message = new ChatMessage(AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845370)].GetText(), System.DateTime.Now);
            message.Sender = StringDecoder.LookupString(-1118846054);
            AppContext.GetInstance().GetHost().Overlays.Add(message);
            return HitResolver.PieceFlagResult.Rejected;
        }
        // Weapons refuse armor stones and armor refuses weapon stones; the message chosen depends
        // only on whether the stone is a weapon kind.
        if ((item.Source.Flags & WeaponKinds) != 0 && (mask & (HitResolver.PieceFlagMask.ArmorLow | HitResolver.PieceFlagMask.ArmorMid | HitResolver.PieceFlagMask.ArmorHigh)) != 0 || (item.Source.Flags & ArmorKinds) != 0 && (mask & (HitResolver.PieceFlagMask.WeaponLow | HitResolver.PieceFlagMask.WeaponMid | HitResolver.PieceFlagMask.WeaponHigh)) != 0) {
            ChatMessage message = new ChatMessage((mask & (HitResolver.PieceFlagMask.WeaponLow | HitResolver.PieceFlagMask.WeaponMid | HitResolver.PieceFlagMask.WeaponHigh)) != 0 ? AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845360)].GetText() : AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845365)].GetText(), System.DateTime.Now);
            message.Sender = StringDecoder.LookupString(-1118846054);
            AppContext.GetInstance().GetHost().Overlays.Add(message);
            return HitResolver.PieceFlagResult.Rejected;
        }
        // Caps by stone tier: low stones stop at level 4, mid at 8 and any stone at 12; for
        // example, a level 5 item accepts mid or high stones but not low.
        if (item.LevelOffset >= 4 && (mask & (HitResolver.PieceFlagMask.ArmorLow | HitResolver.PieceFlagMask.WeaponLow)) != 0) {
            ChatMessage message = new ChatMessage(mask == HitResolver.PieceFlagMask.WeaponLow ? AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845398)].GetText() : AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845403)].GetText(), System.DateTime.Now);
            message.Sender = StringDecoder.LookupString(-1118846054);
            AppContext.GetInstance().GetHost().Overlays.Add(message);
            return HitResolver.PieceFlagResult.Rejected;
        }
        if (item.LevelOffset >= 8 && (mask & (HitResolver.PieceFlagMask.ArmorMid | HitResolver.PieceFlagMask.WeaponMid)) != 0) {
            ChatMessage message = new ChatMessage(mask == HitResolver.PieceFlagMask.WeaponMid ? AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845436)].GetText() : AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845377)].GetText(), System.DateTime.Now);
            message.Sender = StringDecoder.LookupString(-1118846054);
            AppContext.GetInstance().GetHost().Overlays.Add(message);
            return HitResolver.PieceFlagResult.Rejected;
        }
        // Reaching this at 12 or more means a high stone, since low and mid were refused above;
        // WeaponHigh picks the weapon message and ArmorHigh the armor one.
        if (item.LevelOffset >= 12) {
            ChatMessage message = new ChatMessage(mask == HitResolver.PieceFlagMask.WeaponHigh ? AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845410)].GetText() : AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845431)].GetText(), System.DateTime.Now);
            message.Sender = StringDecoder.LookupString(-1118846054);
            AppContext.GetInstance().GetHost().Overlays.Add(message);
            return HitResolver.PieceFlagResult.Rejected;
        }
        return HitResolver.PieceFlagResult.Accepted;
    }
    /// <summary>
    /// Changes LevelOffset in place and rebuilds the text for every outcome except Consumed; it
    /// does not recheck the caps, so ResolveHit must accept the pair first, which also keeps the
    /// table indexes in range.
    /// </summary>
    public static HitResolver.PieceFlagResult RollOutcome(ItemTooltip item, HitResolver.PieceFlagMask mask) {
        // Low stones always add exactly one level.
        if ((mask & (HitResolver.PieceFlagMask.ArmorLow | HitResolver.PieceFlagMask.WeaponLow)) != 0) {
            item.LevelOffset++;
            item.BuildText();
            return HitResolver.PieceFlagResult.RaisedOne;
        }
        if ((mask & (HitResolver.PieceFlagMask.ArmorMid | HitResolver.PieceFlagMask.WeaponMid)) != 0) {
            if (item.LevelOffset <= 3) {
                // Next(10) below 6 gives a 60 percent chance of one level and 40 percent of two;
                // for example, level 3 ends at 4 or 5.
                if (random.Next(10) < 6) {
                    item.LevelOffset++;
                    item.BuildText();
                    return HitResolver.PieceFlagResult.RaisedOne;
                }
                item.LevelOffset += 2;
                item.BuildText();
                return HitResolver.PieceFlagResult.RaisedTwo;
            }
            if (item.LevelOffset <= 7) {
                // Failure drops one level; at level 5 the chance is 90, so 90 percent reach 6 and
                // 10 percent fall to 4.
                int chance = midChances[item.LevelOffset];
                if (random.Next(100) < chance) {
                    item.LevelOffset++;
                    item.BuildText();
                    return HitResolver.PieceFlagResult.RaisedOne;
                }
                item.LevelOffset--;
                item.BuildText();
                return HitResolver.PieceFlagResult.Decreased;
            }
        }
        if ((mask & (HitResolver.PieceFlagMask.ArmorHigh | HitResolver.PieceFlagMask.WeaponHigh)) != 0) {
            if (item.LevelOffset <= 3) {
                // Two independent rolls: 20 percent add one level, then half of the remaining 80
                // percent add two, so gains of two and three levels each come out at 40 percent.
                if (random.Next(10) < 2) {
                    item.LevelOffset++;
                    item.BuildText();
                    return HitResolver.PieceFlagResult.RaisedOne;
                }
                if (random.Next(10) < 5) {
                    item.LevelOffset += 2;
                    item.BuildText();
                    return HitResolver.PieceFlagResult.RaisedTwo;
                }
                item.LevelOffset += 3;
                item.BuildText();
                return HitResolver.PieceFlagResult.RaisedThree;
            }
            int rate;
            if (item.LevelOffset <= 7) {
                rate = highChances[item.LevelOffset];
                // A success splits 70 to 30 between one and two levels; at level 6 the rate is 90,
                // giving 63 percent plus one, 27 percent plus two and 10 percent down to 5.
                if (random.Next(100) < rate) {
                    if (random.Next(10) < 7) {
                        item.LevelOffset++;
                        item.BuildText();
                        return HitResolver.PieceFlagResult.RaisedOne;
                    }
                    item.LevelOffset += 2;
                    item.BuildText();
                    return HitResolver.PieceFlagResult.RaisedTwo;
                }
                item.LevelOffset--;
                item.BuildText();
                return HitResolver.PieceFlagResult.Decreased;
            }
            // Levels 8 to 11 only; a failure here does not lower the level but consumes the item,
            // which the confirm dialog then removes.
            int topRate = highChances[item.LevelOffset];
            // At level 11 the rate is 80, and a success reaches 12, the cap at which ResolveHit
            // refuses further stones.
            if (random.Next(100) < topRate) {
                item.LevelOffset++;
                item.BuildText();
                return HitResolver.PieceFlagResult.RaisedOne;
            }
            return HitResolver.PieceFlagResult.Consumed;
        }
        return HitResolver.PieceFlagResult.RaisedOne;
    }
}
