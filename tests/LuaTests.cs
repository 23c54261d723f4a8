/*
 * Runs Lua in a fresh LuaState from Prefabs.CreateLuaState to check C# types exposed to Lua. The
 * tests cover the ButtonSoundType enum, LYButtonGroup clicks and sounds, MyFontAnimation with a
 * Lua callback, OnDragHandle's drag callback, animation events reaching a Lua table, and the
 * errors raised for bad arguments. C# objects are handed to Lua as globals through the state's
 * indexer, and the last value returned by DoString comes back to the test.
 */
using System;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The Lua bindings: Lua scripts run through LuaBinder in the game's Lua state.
public class LuaTests
{
    public class TapCounter : MonoBehaviour
    {
        /// <summary>
        /// Counts the OnClick messages the group sends to this child.
        /// </summary>
        public int taps;
        void OnClick() { taps++; }
    }

    [Fact]
    public void ButtonSoundTypeValuesAndIntToEnum()
    {
        LuaState L = Prefabs.CreateLuaState();
        // IntToEnum maps 1.9 to Side, as the asserts show, and tostring of an enum value gives its
        // name.
        object side = L.DoString(@"
            assert(ButtonSoundType.IntToEnum(0) == ButtonSoundType.Top)
            assert(ButtonSoundType.IntToEnum(1.9) == ButtonSoundType.Side)
            assert(ButtonSoundType.Top ~= ButtonSoundType.Side)
            return tostring(ButtonSoundType.IntToEnum(1))");
        Assert.Equal("Side", side);
    }

    [Fact]
    public void GroupClickTapsTheNamedChildWithTheGroupsSound()
    {
        Engine.Reset();
        LYButtonGroup group = new GameObject("group").AddComponent<LYButtonGroup>();
        TapCounter ok = Button(group, "ok");
        TapCounter cancel = Button(group, "cancel");
        LuaState L = Prefabs.CreateLuaState();
        L["group"] = group;
        SoundManager.played.Clear();
        // Each click plays the sound for the group's sound_type at that moment: Top by default,
        // then Side. Clicking an unknown name taps nothing, plays nothing and raises no error.
        object side = L.DoString(@"
            group:Click('ok')
            group.sound_type = ButtonSoundType.Side
            group:Click('cancel')
            group:Click('missing')
            return group.sound_type == ButtonSoundType.Side");
        Assert.Equal(true, side);
        Assert.Equal(1, ok.taps);
        Assert.Equal(1, cancel.taps);
        Assert.Equal(new[] { "click_top", "click_side" }, SoundManager.played);
    }

    [Fact]
    public void FontAnimationShowsEachTextWhileTheFontGrowsThenCallsBack()
    {
        Engine.Reset();
        GameObject go = new GameObject("title");
        LuaState L = Prefabs.CreateLuaState();
        L["anim"] = go.AddComponent<MyFontAnimation>();
        L["label"] = go.AddComponent<UILabel>();
        // over.done is bound with over as self, so the callback sets over.called on that table.
        L.DoString(@"
            over = {}
            function over:done() self.called = true end
            anim:Init(label, 10, 20, 1, {'a', 'b', 'c'}, 0.5)
            anim.animationOver = MyFontAnimation.AnimationOver(over.done, over)
            anim:Play()");
        UILabel label = go.GetComponent<UILabel>();
        // Right after Play the first text shows at the starting size of 10.
        Assert.Equal("a", label.text);
        Assert.Equal(10, label.fontSize);
        // At 0.7 s the second text shows with a size between 16 and 18, and the callback has not
        // yet fired.
        Engine.Run(0.7f);
        Assert.Equal("b", label.text);
        Assert.InRange(label.fontSize, 16, 18);
        Assert.Null(L.DoString("return over.called"));
        // By 1.7 s in total the last text shows at the final size of 20 and the callback has run.
        Engine.Run(1f);
        Assert.Equal("c", label.text);
        Assert.Equal(20, label.fontSize);
        Assert.Equal(true, L.DoString("return over.called"));
    }

    [Fact]
    public void DragReachesTheLuaCallback()
    {
        Engine.Reset();
        OnDragHandle handle = new GameObject("map").AddComponent<OnDragHandle>();
        LuaState L = Prefabs.CreateLuaState();
        L["map"] = handle.transform;
        L.DoString(@"OnDragHandle.SetDragCallback(function(name, trans, pos)
            drag = string.format('%s %g %g %s', name, pos.x, pos.y, tostring(trans == map))
        end)");
        // The callback receives the hit object's name, the handle's transform and the pointer
        // position; %g prints 3 and 4 without decimals.
        handle.OnDrag(new PointerEventData { pointerCurrentRaycast = new RaycastResult { gameObject = new GameObject("hit") }, position = new Vector2(3, 4) });
        Assert.Equal("hit 3 4 true", L.DoString("return drag"));
        // Dragged off every raycast target: no hit object, an empty name.
        handle.OnDrag(new PointerEventData { position = new Vector2(5, 6) });
        Assert.Equal(" 5 6 true", L.DoString("return drag"));
    }

    [Fact]
    public void AnimationEventsReachTheLuaTable()
    {
        Engine.Reset();
        GameObject cam = new GameObject("camera");
        cam.AddComponent<Animator>();
        MainCityAnimatorCtl ctl = cam.AddComponent<MainCityAnimatorCtl>();
        MainSceneAnimationEvent scene = cam.AddComponent<MainSceneAnimationEvent>();
        LuaState L = Prefabs.CreateLuaState();
        L.DoString(@"
            MainCity = { got = {} }
            local function keep(name) MainCity[name] = function(self, text) table.insert(self.got, name .. '=' .. text) end end
            keep('action_near_to_far_over') keep('action_far_to_near_over') keep('action_time_age_over') keep('action_anim_event')");
        // Each message reaches the matching MainCity function with the text "nothing".
        cam.SendMessage("NearToFarOver");
        cam.SendMessage("FarToNearOver");
        cam.SendMessage("TimeAgeOVer");
        string anim_callback = null;
        // The C# callback receives the action name, event id and event name, while the Lua table
        // receives the same event as JSON.
        MainSceneAnimationEvent.SetAnimCallback((action, event_id, event_name) => anim_callback = action + " " + event_id + " " + event_name);
        scene.TriggerEvent("12");
        MainSceneAnimationEvent.SetAnimCallback(null);
        Assert.Equal("MainCity:action_anim_event 12 cg_animation", anim_callback);
        // A broadcast to a table that does not exist adds nothing and raises no error.
        MsgManager.BroadcastToLua("Nobody:action", "lost");
        Assert.Equal("action_near_to_far_over=nothing|action_far_to_near_over=nothing|action_time_age_over=nothing|"
            + "action_anim_event={\"event_id\":\"12\",\"event_name\":\"cg_animation\"}", L.DoString("return table.concat(MainCity.got, '|')"));
        ctl.DestroyAnimator();
        // The test compares with == because Unity overloads it to report destroyed objects as
        // null, which Assert.Null would not see.
        Assert.True(cam.GetComponent<Animator>() == null);
    }

    [Fact]
    public void WrongArgumentsAreLuaErrorsWithTheWrapsMessage()
    {
        Engine.Reset();
        LYButtonGroup group = new GameObject("group").AddComponent<LYButtonGroup>();
        TapCounter ok = Button(group, "ok");
        LuaState L = Prefabs.CreateLuaState();
        L["group"] = group;
        L["anim"] = group.gameObject.AddComponent<MyFontAnimation>();
        // Each pcall must fail, and its message is kept in call order, one per line.
        string errors = (string)L.DoString(@"
            local out = {}
            local function err(f) local ok, e = pcall(f) assert(not ok) table.insert(out, e) end
            err(function() group:Click() end)
            err(function() group:Click({}) end)
            err(function() anim:Init(nil, 1) end)
            err(function() group.sound_type = 1 end)
            err(function() anim.m_from_font = 'big' end)
            err(function() return LYButtonGroup.sound_type end)
            err(function() OnDragHandle.SetDragCallback(1) end)
            group:Click('ok')
            return table.concat(out, '\n')");
        string[] lines = errors.Split('\n');
        Assert.Contains("no overload for method takes 1 arguments", lines[0]);
        Assert.Contains("bad argument #2 (string expected, got table)", lines[1]);
        Assert.Contains("invalid arguments to method: MyFontAnimation.Init", lines[2]);
        Assert.Contains("bad argument #2 (ButtonSoundType expected, got number)", lines[3]);
        Assert.Contains("bad argument #2 (number expected, got string)", lines[4]);
        Assert.Contains("attempt to index sound_type on a nil value", lines[5]);
        Assert.Contains("expected, got number", lines[6]);
        // The one valid click after all the errors still taps once.
        Assert.Equal(1, ok.taps);
        L.DoString("Bad = {} function Bad:boom() error('boom') end");
        // A Lua error inside a broadcast handler comes back to C# as an Exception carrying the Lua
        // message.
        Assert.Contains("boom", Assert.Throws<Exception>(() => MsgManager.BroadcastToLua("Bad:boom", "")).Message);
    }

    static TapCounter Button(LYButtonGroup group, string name)
    {
        // Creates a named child under the group with a TapCounter, so Click can find it by name.
        GameObject button = new GameObject(name);
        button.transform.parent = group.transform;
        return button.AddComponent<TapCounter>();
    }
}
