/*
 * Gives each Player one lazily created PlayerEx and reports whether that player is a SpearSlug
 * through it. The weak table is the same instance as Hooks.PlayerHooks.PlayerData, so entries
 * created here and there are shared. An entry lives only as long as its Player.
 */
using BepInEx;
using BepInEx.Logging;
using SpearSlug;
using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using UnityEngine;
using static Player;
using DressMySlugcat;
using static OverseerAbstractAI;
using Random = UnityEngine.Random;
using IL.MoreSlugcats;
using SlugBase.Features;
using MoreSlugcats;
using BepInEx.Bootstrap;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using Mono.Cecil;
using static SpearSlug.Plugin;

namespace SpearSlug
{
    /// <summary>
    /// Every member goes through the shared table, so repeated calls for one player reuse its first
    /// PlayerEx.
    /// </summary>
    public static class PlayerExtension
    {
        // 创建一个条件弱表来存储每个玩家的扩展数据，避免内存泄漏
        static readonly ConditionalWeakTable<Player, PlayerEx> cwt = Hooks.PlayerHooks.PlayerData;
        
        // 为Player类型添加扩展方法SpearSlug，返回对应的PlayerEx实例
        public static PlayerEx SpearSlug(this Player player) => cwt.GetValue(player, _ => new PlayerEx(player));
        // 检查玩家是否为SpearSlug类型（无参数版本）
        public static bool IsSpearSlug(this Player player) => SpearSlug(player).IsSpearSlug;
        // 检查玩家是否为SpearSlug类型，并通过out参数返回对应的PlayerEx实例
        public static bool IsSpearSlug(this Player player, out PlayerEx ex)
        {
            // Even a non-SpearSlug player gets a PlayerEx created and cached here, so ex is
            // never null.
            ex = SpearSlug(player);
            // The flag is read from the cached instance, not worked out again on each call.
            return ex.IsSpearSlug;
        }
    }
}
