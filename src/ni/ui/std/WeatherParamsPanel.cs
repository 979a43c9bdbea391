/*
 * Builds a floating panel of label, minus and plus buttons for editing the current level's weather
 * start values, plus Apply and close buttons. Each row's minus and plus closures change the
 * LevelData field directly and update their own label. Apply rebuilds the weather effects from
 * those values. The close button marks the panel destroyed before destroying its game object, so
 * owners can poll isDestroyed.
 */
using EditorEvents;
using ni.core;
using ni.game.based;
using ni.ui.std.timeline;
using ni.utils.calc;
using ni.utils.str;
using ni.utils.math;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std
{
public class WeatherParamsPanel : PanelStd {
    bool myDestroyed;
    public bool isDestroyed() {
        return myDestroyed;
    }

    private const int FRAME_WIDTH = 20;
    private const int FRAME_HEIGHT = 20;
    public static WeatherParamsPanel create() {
        WeatherParamsPanel panel = new WeatherParamsPanel();
        panel._init("WeatherParamsPanel", new Color(0.2f,0.2f,0.2f,1));
        panel.setRectTransform(new Vector2(300,0), new Vector2(100, FRAME_HEIGHT));
        
        // The closures capture this LevelData object, so edits go straight into the level's start
        // values.
        LevelData startValues = LevelObject.getLevelObject().startValues;
        
        int h = 0;
        
        // Each row takes 7 slots of FRAME_WIDTH (20) pixels, 140 px in all. Row 0 has its label at
        // 0–100, minus at 100 and plus at 120; row 1 starts at 140.
        panel.createResourceControl(h++*7, 0.05f, "SizeX", startValues.WeatherStartSizeX, ()=>startValues.WeatherStartSizeX-=0.05f, ()=>startValues.WeatherStartSizeX+=0.05f);
        panel.createResourceControl(h++*7, 0.05f, "SizeY", startValues.WeatherStartSizeY, ()=>startValues.WeatherStartSizeY-=0.05f, ()=>startValues.WeatherStartSizeY+=0.05f);
        

        panel.createResourceControl(h++*7, 1, "PAngle", startValues.WeatherParticleAngle, ()=>startValues.WeatherParticleAngle-=1f, ()=>startValues.WeatherParticleAngle+=1f);
        panel.createResourceControl(h++*7, 1, "Angle", startValues.WeatherAngle, ()=>startValues.WeatherAngle-=1f, ()=>startValues.WeatherAngle+=1f);
        panel.createResourceControl(h++*7, 5, "Inten", startValues.WeatherIntensity, ()=>startValues.WeatherIntensity-=5f, ()=>startValues.WeatherIntensity+=5f);
        panel.createResourceControl(h++*7, 0.1f, "Speed", startValues.WeatherSpeed, ()=>startValues.WeatherSpeed-=0.1f, ()=>startValues.WeatherSpeed+=0.1f);


        TextStd txt;
        // Here h is 6, so Apply sits at 6*7*20 = 840 px; the close button follows at (7*7+3)*20 =
        // 1040 px.
        panel.createButton(h++*7, 60, "Apply", out txt).onClick.AddListener(()=>
        {
            LevelObject.getLevelObject().createWeatherEffects();
        });

        panel.createButton(h++*7+3, 20, "X", out txt).onClick.AddListener(()=>
        {
            panel.myDestroyed = true;
            BaseObject.destroy(panel.gameObject);
        });
        return panel;
    }

    ButtonStd createButton(int x, int width, string buttonText, out TextStd text)
    {
        ButtonStd resetPropertiesButton = UIHelper.createSimpleButton("button", new Color(0.5f, 0.5f, 0.5f, 1));
        resetPropertiesButton.setAlignment(AlignmentStd.TopLeft);
        // x counts slots, so the pixel offset is x times FRAME_WIDTH.
        resetPropertiesButton.setRectTransform(new Vector2(FRAME_WIDTH * x, 0), new Vector2(width, FRAME_HEIGHT));

        ColorBlock cb = resetPropertiesButton.colors;
        cb.colorMultiplier = 5;
        cb.normalColor = new Color(0.5f, 0.5f, 0.5f, 1);
        cb.highlightedColor = Color.green;
        resetPropertiesButton.colors = cb;

        addChild(resetPropertiesButton);


        text = createText(buttonText);
        resetPropertiesButton.addChild(text);
        return resetPropertiesButton;
    }

    TextStd createText(string txt)
    {
        TextStd text = UIHelper.createText("txt");
        text.setRectTransform(new Vector2(0, 0), new Vector2(0, 0));
        text.setAlignment(AlignmentStd.StretchStretch);
        text.color = Color.black;
        text.font = TextStyle.LoadFont(Str.create("Arial"));
        text.fontSize = 16;
        text.alignment = TextAnchor.MiddleCenter;
        text. text = txt;
        return text;
    }

    /// <summary>
    /// Reads the named start value and converts it to int, returning 0 when the level has no value
    /// for that name.
    /// </summary>
    int getValue(LevelObject lo,CalcVarBase varBase) {
        int res = 0; 
        object val = lo.getStartValues().getVariableValue( varBase.getName() );
        if( val != null ) {
            res = TypeConvert.asInt(val);
        }
        return res;
    }

    /// <summary>
    /// The label tracks varValue, a captured copy that moves by step in parallel with the real
    /// field. It therefore shows only changes made through these buttons, and step must match the
    /// amount the matching action applies.
    /// </summary>
    void createResourceControl(int x, float step, string varName, float varValue, UnityAction minusAction, UnityAction plusAction) {
        LevelObject playerLevel = LevelObject.getLevelObject();

        TextStd resText;
        
        // The label is a disabled button, so it looks like the others but does not respond to
        // clicks.
        createButton(x, 100, varName+"="+varValue.ToString(), out resText).enabled = false;
        
        TextStd txt;
        createButton(x+5, 20, "-", out txt).onClick.AddListener(()=>
        {
            minusAction.Invoke();
            varValue-=step;
            resText.text = varName+"="+varValue.ToString();
        });

        createButton(x+6, 20, "+", out txt).onClick.AddListener(()=>
        {
            plusAction.Invoke();
            varValue+=step;
            resText.text = varName+"="+varValue.ToString();
        });
    }

}

}
