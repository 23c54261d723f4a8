/*
 * Each test calls Engine.Reset, builds GameObjects by hand, drives one scene component through
 * SetActive, SendMessage or Engine.Frame and Engine.Run, and then checks what it left behind. The
 * checks cover animator parameters and triggers, active flags, scale, colour, render queues and
 * the audio source that played.
 */
using UnityEngine;
using Xunit;

public class BehaviourTests
{
    [Fact]
    public void AnimationRandomOffsetsEveryAnimatorBelowIncludingInactive()
    {
        Engine.Reset();
        GameObject root = new GameObject("root");
        // Root and child both start inactive, so AnimationRandom is added before anything has run.
        // Only the root is activated later, so the check shows that the child, which is still
        // inactive, also gets an Offset in 0..1.
        root.SetActive(false);
        GameObject hidden = new GameObject("hidden");
        hidden.transform.parent = root.transform;
        hidden.SetActive(false);
        Animator[] animators = { root.AddComponent<Animator>(), hidden.AddComponent<Animator>() };
        root.AddComponent<AnimationRandom>();
        root.SetActive(true);
        foreach (Animator animator in animators)
            Assert.InRange(animator.floats["Offset"], 0f, 1f);
    }

    [Fact]
    public void BeginFireTogglesOnlyForOneAndZero()
    {
        Engine.Reset();
        GameObject target = new GameObject("fire");
        BeginFire fire = new GameObject("fx").AddComponent<BeginFire>();
        fire.gbname = target;
        // A new GameObject starts active. Fire 0 turns the target off, Fire 2 leaves it as it was,
        // and Fire 1 turns it back on.
        fire.gameObject.SendMessage("Fire", 0);
        Assert.False(target.activeSelf);
        fire.gameObject.SendMessage("Fire", 2);
        Assert.False(target.activeSelf);
        fire.gameObject.SendMessage("Fire", 1);
        Assert.True(target.activeSelf);
    }

    [Fact]
    public void ButtonAnimatorPlaysOnPressAndCopiesScale()
    {
        Engine.Reset();
        Prefabs.RegisterButtonAnimator();
        GameObject button = new GameObject("button") { layer = 5 };
        button.AddComponent<OnClickHandle>();
        button.AddComponent<ButtonAnimator>();
        // The child is found by name and takes the button's layer 5.
        Transform animator_trans = button.transform.Find("button_animator");
        Assert.Equal(5, animator_trans.gameObject.layer);

        button.SendMessage("OnPress", true);
        Assert.Equal("button_animation_on", animator_trans.GetComponent<Animator>().state);
        // After one frame the child's scale drives the button. For example, x and y come from the
        // child (1.2, 0.8) while z keeps the button's own 3.
        button.transform.localScale = new Vector3(1, 1, 3);
        animator_trans.localScale = new Vector3(1.2f, 0.8f, 1);
        Engine.Frame(0.05f);
        Assert.Equal(new Vector3(1.2f, 0.8f, 3), button.transform.localScale);
    }

    [Fact]
    public void ButtonAnimatorWithoutOnClickHandleRemovesItself()
    {
        Engine.Reset();
        GameObject button = new GameObject("button");
        button.AddComponent<ButtonAnimator>();
        // With no OnClickHandle on the object, one frame is enough for the component to remove
        // itself and its child.
        Engine.Frame(0.05f);
        Assert.Null(button.GetComponent<ButtonAnimator>());
        Assert.Equal(0, button.transform.childCount);
    }

    [Fact]
    public void ColorWatcherKeepsTheNewColour()
    {
        Engine.Reset();
        UITexture texture = new GameObject("tex").AddComponent<UITexture>();
        texture.gameObject.AddComponent<ColorWatcher>();
        // The first frame runs before the colour change. The second shows that the watcher keeps
        // the new colour rather than restoring the old one.
        Engine.Frame(0.05f);
        texture.color = new Color(0.2f, 0.4f, 0.6f, 0.5f);
        Engine.Frame(0.05f);
        Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 0.5f), texture.color);
    }

    [Fact]
    public void RenderQueueShiftsEachRendererBelowOnce()
    {
        Engine.Reset();
        Material shared = new Material();
        GameObject root = new GameObject("root");
        GameObject child = new GameObject("child");
        GameObject grandchild = new GameObject("grandchild");
        child.transform.parent = root.transform;
        grandchild.transform.parent = child.transform;
        Renderer[] renderers = { root.AddComponent<SpriteRenderer>(), child.AddComponent<SpriteRenderer>(), grandchild.AddComponent<SpriteRenderer>() };
        foreach (Renderer renderer in renderers) renderer.sharedMaterial = shared;
        root.AddComponent<RenderQueue>();
        Engine.Frame(0.05f);
        // The shared material stays at 2000 while each renderer's own material reads 2015. So the
        // shift of 15 is applied once per renderer at every depth, not once per level of nesting.
        foreach (Renderer renderer in renderers) Assert.Equal(2015, renderer.material.renderQueue);
        Assert.Equal(2000, shared.renderQueue);
    }

    [Fact]
    public void MyGirlAlternatesIdleTriggersAndPlaysFootsteps()
    {
        Engine.Reset();
        GameObject girl = new GameObject("girl");
        Animator animator = girl.AddComponent<Animator>();
        MyGirl my_girl = girl.AddComponent<MyGirl>();
        my_girl.footstepAudioSource = girl.AddComponent<AudioSource>();
        Engine.Run(15);
        // Over 15 seconds at least four triggers fire, with even and odd positions alternating
        // between the two names.
        Assert.True(animator.triggers.Count >= 4);
        for (int i = 0; i < animator.triggers.Count; i++)
            Assert.Equal(i % 2 == 0 ? "Idle_01" : "dle_1", animator.triggers[i]);

        // A footstep message plays the assigned source once, at a pitch between 0.3 and 0.7.
        girl.SendMessage("footstep");
        Assert.Equal(1, my_girl.footstepAudioSource.playCount);
        Assert.InRange(my_girl.footstepAudioSource.pitch, 0.3f, 0.7f);
    }
}
