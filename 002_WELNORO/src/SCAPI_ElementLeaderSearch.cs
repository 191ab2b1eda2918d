/*
 * Looks up the leader divers for the value in sc.currentStringParam and exposes them, with full
 * diver details, through the static Data. Open sends a GET with that value appended to the session
 * and token path. Done parses the reply, and on RESULT 1 with an active connection it rebuilds
 * diverInfoDictionary from the five diver fields. Unlike the Get and Update calls, Done here calls
 * none of UpdateTime, UpdateToken or ResultCode, and Open does not reset Data first.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_ElementLeaderSearch : SCAPI_Base
{
    [Serializable]
    public class Response
    {
        public int RESULT;
        public _USER_ATTRIBUTE_LEADER USER_ATTRIBUTE_LEADER;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;

        /// <summary>
        /// The initializer gives Done a dictionary to fill without a null check when the reply has
        /// no such key.
        /// </summary>
        public Dictionary<int, DiverInfo> diverInfoDictionary = new Dictionary<int, DiverInfo>();
    }

    public class _USER_ATTRIBUTE_LEADER
    {
        public DiverInfo diver0;
        public DiverInfo diver1;
        public DiverInfo diver2;
        public DiverInfo diver3;
        public DiverInfo diver4;
        public int diverIverdiveTotalCount;
    }

    public class DiverInfo
    {
        public int id;
        public int diver_id;
        public int diver_level;
        public int diver_exp;
        public int diver_life;
        public int diver_life_promote;
        public int diver_attack;
        public int diver_attack_promote;
        public int diver_heal;
        public int diver_heal_promote;
        public int diver_skill_auto;
        public int diver_skill_auto_level;
        public int diver_skill;
        public int diver_skill_level;
        public int diver_overlap_reinforce_count;
        public int diver_param_promote_count;
        public int diver_param_promote_reset_count;
        public long created_at;
        public string diver_name;
        public int diver_rarity;
        public int diver_cost;
        public int diver_base_life;
        public int diver_base_attack;
        public int diver_base_heal;
        public int diver_category_id;
        public int diver_attribution;
        public int diver_attribution_sub;
        public int diver_grow_type;
        public int diver_max_level;
        public int diver_max_level_over_limit;
        public int diver_evolve;
        public int diver_evolve_id;
        public int diver_evolve_cost;
        public int diver_evolve_card1;
        public int diver_evolve_card2;
        public int diver_evolve_card3;
        public int diver_evolve_card4;
        public int diver_evolve_card5;
        public int sell_flag;
        public int evolve_num;
        public int evolve_num_status;
        public int param_promote_grade;
        public int param_promote_evolve_flag;
        public int param_promote_evolve_id;
        public int param_promote_limit_count;
        public int param_promote_reset_cost;
        public List<int> diver_overlap_reinforce_card_ids;
        public int diver_overlap_reinforce_limit_count;
        public int diver_max_level_over;
    }
    
    /// <summary>
    /// Stays null until the first Done, because it has no initializer.
    /// </summary>
    public static Response Data;
    
    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<Response>(res);
        
        if (Data.RESULT == 1)
        {
            // When the connection is not active, the dictionary is left as parsed, yet Done still
            // returns true.
            if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
            {
                // Clearing first keeps Add from throwing on duplicate keys if the dictionary
                // already holds entries.
                Data.diverInfoDictionary.Clear();
                
                // The keys do not follow the field suffixes: keys 0, 1 and 2 take diver1, diver2
                // and diver3, key 3 takes diver0, and key 4 takes diver4. A lookup of key 3
                // therefore returns diver0.
                Data.diverInfoDictionary.Add(0, Data.USER_ATTRIBUTE_LEADER.diver1);
                Data.diverInfoDictionary.Add(1, Data.USER_ATTRIBUTE_LEADER.diver2);
                Data.diverInfoDictionary.Add(2, Data.USER_ATTRIBUTE_LEADER.diver3);
                Data.diverInfoDictionary.Add(3, Data.USER_ATTRIBUTE_LEADER.diver0);
                Data.diverInfoDictionary.Add(4, Data.USER_ATTRIBUTE_LEADER.diver4);
            }

            return true;
        }

        return false;
    }

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        // currentStringParam must be set before Open is called, since it forms the last path
        // segment.
        SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet("/user/attributeleader/search/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" +
                                                                       sc.currentStringParam, null);
    }
}
