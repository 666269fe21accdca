/*
 * Builds a scrollable paytable help screen from a slot configuration and passes on its play button
 * clicks. BuildDialog walks config.PaytableLayout in order and skips entries tied to another
 * experiment variant. It stacks separator and entry prefabs under Content by moving a shared
 * yOffset downward, and GenerateSymbolText supplies the payout lines for Symbol entries. Start
 * must run before play clicks reach OnPlayClicked, and BuildDialog adds to whatever Content
 * already holds.
 */
using UnityEngine;
using System;
using Engine;
using Assets.SlotMachineLogic;
using Gameinterface;
using Parse;

public class HelpDialog : MonoBehaviour
{
    public LoadingPanelEntry LoadingPanelEntryPrefab;

    public GameObject LoadingPanelSeperatorPrefab;

    public GameObject Content;

    public tk2dUIScrollableArea Scroll;

    public tk2dUIItem PlayButton;

    /// <summary>
    /// Raised on each play button click; PlayButton_OnClick checks for subscribers first, so having
    /// none is fine.
    /// </summary>
    public event Action OnPlayClicked;

    // Use this for initialization
    void Start()
    {
        PlayButton.OnClick += PlayButton_OnClick;
    }

    void PlayButton_OnClick()
    {
        if (OnPlayClicked != null)
            OnPlayClicked();
    }

    /// <summary>
    /// An item is shown only when it has no Experiment or when the user's variant for that
    /// experiment equals item.Variant. Example for Text, Seperator, Text: the first entry sits at y
    /// 70 and yOffset becomes 0, the separator sits at -10 and yOffset becomes -20, and the second
    /// entry sits at -20. Types other than Text, Symbol and Seperator are ignored.
    /// </summary>
    public void BuildDialog(SlotConfig config, tk2dSpriteCollectionData spriteSource)
    {
        if (config.PaytableLayout != null)
        {
            float yOffset = 70;
            int itemCount = 0;

            foreach (var item in config.PaytableLayout)
            {
                if (!string.IsNullOrEmpty(item.Experiment))
                {
                    var variant = UserManager.Instance.GetExperiment(item.Experiment);

                    if (variant != item.Variant)
                        continue;
                }

                // These defaults describe the whole image: one row, with a clip that covers the
                // full height starting from 0.
                var rows = 1;
                var rowNum = 1;
                var clipHeight = 1f;
                var clipY = 0f;

                switch (item.Type)
                {
                    // A separator uses 20 units and is placed halfway through them, 10 below the
                    // previous entry's slot.
                    case "Seperator":
                        yOffset -= 10;
                        var sep = GameObject.Instantiate(LoadingPanelSeperatorPrefab);

                        sep.transform.parent = Content.transform;
                        sep.transform.localPosition = new Vector3(127, yOffset, -5);
                        yOffset -= 10;
                        break;
                    case "Text":
                        var panel = GameObject.Instantiate(LoadingPanelEntryPrefab);

                        panel.Text.text = item.Text;
                        panel.Text.Commit();

                        var img = item.Image;

                        // An image written as "name:row:rows" picks one horizontal band from a
                        // sprite stacked in rows, and both numeric fields must parse as integers.
                        // Example "sym:2:4": clipHeight 0.25 and clipY 1 - 0.5 = 0.5.
                        if (item.Image.Contains(":"))
                        {
                            var split = item.Image.Split(':');

                            img = split[0];
                            rowNum = Convert.ToInt32(split[1]);
                            rows = Convert.ToInt32(split[2]);

                            clipHeight = (1f / rows);
                            clipY = 1 - (clipHeight * rowNum);

                            panel.Sprite.SetSprite(spriteSource, img);

                            // Shifts the sprite so the chosen band is centred rather than the
                            // whole image. With height h, row 2 of 4 moves y by -h/2 + h/4*1.5 =
                            // -0.125h. The bounds are read after SetSprite and before the clip is
                            // set.
                            panel.Sprite.transform.localPosition = new Vector3(panel.Sprite.transform.localPosition.x, panel.Sprite.transform.localPosition.y - panel.Sprite.GetBounds().size.y / 2 + panel.Sprite.GetBounds().size.y / rows * (rowNum - 0.5f), panel.Sprite.transform.localPosition.z);
                        }
                        else
                        {
                            panel.Sprite.SetSprite(spriteSource, img);
                        }

                        // Without a band this is the full rect (0, 0, 1, 1).
                        panel.Sprite.ClipRect = new Rect(0, clipY, 1, 1 * clipHeight);
                        // A uniform scale that fits the larger visible side to 7.5000005 units.
                        // Width 10 with visible height 0.25*60 = 15 gives 7.5000005/15, about 0.5.
                        float scale = 7.5000005f / panel.Sprite.GetBounds().size.x;

                        if (panel.Sprite.GetBounds().size.y * clipHeight > panel.Sprite.GetBounds().size.x)
                        {
                            scale = 7.5000005f / (panel.Sprite.GetBounds().size.y * clipHeight);
                        }

                        panel.Sprite.scale = new Vector3(scale, scale, scale);

                        panel.transform.parent = Content.transform;

                        panel.transform.localPosition = new Vector3(133, yOffset, -5);

                        yOffset -= 70;
                        itemCount++;
                        break;
                    // Same layout as Text; only the label differs, built from the symbol's
                    // payouts.
                    case "Symbol":
                        var panel2 = GameObject.Instantiate(LoadingPanelEntryPrefab);

                        panel2.Text.text = GenerateSymbolText(item.Symbol, config);
                        panel2.Text.Commit();

                        img = item.Image;

                        if (item.Image.Contains(":"))
                        {
                            var split = item.Image.Split(':');

                            img = split[0];
                            rowNum = Convert.ToInt32(split[1]);
                            rows = Convert.ToInt32(split[2]);

                            clipHeight = (1f / rows);
                            clipY = 1 - (clipHeight * rowNum);

                            panel2.Sprite.SetSprite(spriteSource, img);

                            panel2.Sprite.transform.localPosition = new Vector3(panel2.Sprite.transform.localPosition.x, panel2.Sprite.transform.localPosition.y - panel2.Sprite.GetBounds().size.y / 2 + panel2.Sprite.GetBounds().size.y / rows * (rowNum - 0.5f), panel2.Sprite.transform.localPosition.z);
                        }
                        else
                        {
                            panel2.Sprite.SetSprite(spriteSource, img);
                        }

                        panel2.Sprite.ClipRect = new Rect(0, clipY, 1, 1 * clipHeight);
                        scale = 7.5000005f / panel2.Sprite.GetBounds().size.x;

                        if (panel2.Sprite.GetBounds().size.y * clipHeight > panel2.Sprite.GetBounds().size.x)
                        {
                            scale = 7.5000005f / (panel2.Sprite.GetBounds().size.y * clipHeight);
                        }

                        panel2.Sprite.scale = new Vector3(scale, scale, scale);

                        panel2.transform.parent = Content.transform;

                        panel2.transform.localPosition = new Vector3(133, yOffset, -5);

                        yOffset -= 70;
                        itemCount++;
                        break;
                    default:
                        break;
                }
            }

            // Counts entries only, at 100 per entry, while on yOffset each entry takes 70 and each
            // separator 20.
            Scroll.ContentLength = itemCount * 100;
        }
    }

    /// <summary>
    /// Returns one line for each payout in slot.Payouts whose Symbol == symbol, in list order,
    /// joined by newlines with none after the last. It is empty for a null symbol or when nothing
    /// matches. Example: Count 3, Amount 5 and multiplier 10 give "3x = " followed by CreditFormat
    /// of 50.
    /// </summary>
    public string GenerateSymbolText(Engine.Symbol symbol, SlotConfig slot)
    {
        if (symbol == null)
            return string.Empty;

        var text = "";
        var count = 0;

        double mult = slot.HelpDialogMultiplier;

        // A zero or negative multiplier falls back to 10.
        if (mult <= 0)
            mult = 10;

        foreach (var payout in slot.Payouts)
        {
            if (payout.Symbol == symbol)
            {
                if (count > 0)
                    text += "\n";

                text += payout.Count + "x = " + Util.CreditFormat(payout.Amount * mult, false, false, Util.DecimalFormat.OptionalDecimals);
                count++;
            }
        }

        return text;
    }
}
