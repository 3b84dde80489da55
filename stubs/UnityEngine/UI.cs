// Stand-in for the Unity engine's uGUI (UnityEngine.UI): the components hold their state only (no
// layout pass, no rendering). Toggle.isOn, Dropdown.value, Slider.value and InputField.text fire
// onValueChanged when they change, as in the engine; setting InputField.text does not fire onEndEdit.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    [Serializable]
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    /// <summary>Registered elements are rebuilt once at the end of the frame (after LateUpdate).</summary>
    public class CanvasUpdateRegistry
    {
        static readonly CanvasUpdateRegistry s_Instance = new CanvasUpdateRegistry();
        static readonly List<ICanvasElement> s_Layout = new List<ICanvasElement>();
        static readonly List<ICanvasElement> s_Graphic = new List<ICanvasElement>();
        static bool s_Rebuilding;

        public static CanvasUpdateRegistry instance { get { return s_Instance; } }

        public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element) { TryRegisterCanvasElementForLayoutRebuild(element); }

        public static bool TryRegisterCanvasElementForLayoutRebuild(ICanvasElement element)
        {
            if (element == null || s_Layout.Contains(element)) return false;
            s_Layout.Add(element);
            return true;
        }

        public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element) { TryRegisterCanvasElementForGraphicRebuild(element); }

        public static bool TryRegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            if (element == null || s_Graphic.Contains(element)) return false;
            s_Graphic.Add(element);
            return true;
        }

        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
        {
            s_Layout.Remove(element);
            s_Graphic.Remove(element);
        }

        public static bool IsRebuildingLayout() { return s_Rebuilding; }
        /// <summary>
        /// Both report one flag set for the whole update in this stub; Unity keeps separate flags,
        /// so only one of them is true during its layout or graphic phase.
        /// </summary>
        public static bool IsRebuildingGraphics() { return s_Rebuilding; }

        internal static void PerformUpdate()
        {
            if (s_Layout.Count == 0 && s_Graphic.Count == 0) return;
            ICanvasElement[] layout = s_Layout.ToArray();
            ICanvasElement[] graphic = s_Graphic.ToArray();
            s_Layout.Clear();
            s_Graphic.Clear();
            s_Rebuilding = true;
            try
            {
                for (int u = (int)CanvasUpdate.Prelayout; u <= (int)CanvasUpdate.PostLayout; u++)
                {
                    // Layout elements run in the order they were registered; Unity first sorts
                    // them by how many parents each has.
                    foreach (ICanvasElement e in layout) Rebuild(e, (CanvasUpdate)u);
                }
                foreach (ICanvasElement e in layout) if (!e.IsDestroyed()) e.LayoutComplete();
                foreach (ICanvasElement e in graphic) Rebuild(e, CanvasUpdate.PreRender);
                foreach (ICanvasElement e in graphic) if (!e.IsDestroyed()) e.GraphicUpdateComplete();
            }
            finally
            {
                s_Rebuilding = false;
            }
        }

        static void Rebuild(ICanvasElement e, CanvasUpdate u)
        {
            if (e.IsDestroyed()) return;
            try
            {
                e.Rebuild(u);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        internal static void Clear()
        {
            s_Layout.Clear();
            s_Graphic.Clear();
        }
    }

    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        [SerializeField] Color m_Color = Color.white;
        bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public virtual Material material { get; set; }
        public virtual Texture mainTexture { get { return null; } }
        /// <summary>
        /// This stub uses the sibling index; Unity returns the CanvasRenderer's absolute depth
        /// across the canvas.
        /// </summary>
        public int depth { get { return transform.GetSiblingIndex(); } }

        public virtual void SetNativeSize() { }
        /// <summary>
        /// Empty in this stub; in Unity these calls queue the graphic for a layout or graphic
        /// rebuild, so nothing is registered here.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        /// <summary>No fading here: the alpha is set at once.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color c = color;
            c.a = alpha;
            color = c;
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            // Sets color at once; Unity tweens the CanvasRenderer's color over the duration and
            // leaves the color property unchanged.
            color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public bool alignByGeometry { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        /// <summary>An estimate: half the font size per character.</summary>
        public virtual float preferredWidth
        {
            get
            {
                float w = 0f;
                foreach (string line in m_Text.Split('\n')) w = Math.Max(w, line.Length * fontSize * 0.5f);
                return w;
            }
        }

        /// <summary>
        /// Also an estimate: two lines at fontSize 14 with lineSpacing 1 give 2 × 14 × 1 × 1.15 =
        /// 32.2; Unity measures the generated text.
        /// </summary>
        public virtual float preferredHeight { get { return m_Text.Split('\n').Length * fontSize * lineSpacing * 1.15f; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        public enum OriginHorizontal { Left = 0, Right = 1 }
        public enum OriginVertical { Bottom = 0, Top = 1 }
        public enum Origin360 { Bottom = 0, Right = 1, Top = 2, Left = 3 }

        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public bool fillCenter { get; set; } = true;
        public bool preserveAspect { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public float pixelsPerUnitMultiplier { get; set; } = 1f;
        /// <summary>
        /// This stub reads sprite only and the raw pixel rect; Unity uses overrideSprite when one
        /// is set and divides by pixels per unit.
        /// </summary>
        public float preferredWidth { get { return sprite == null ? 0f : sprite.rect.width; } }
        public float preferredHeight { get { return sprite == null ? 0f : sprite.rect.height; } }

        public override void SetNativeSize()
        {
            Sprite s = overrideSprite ?? sprite;
            // Unity divides the sprite size by pixels per unit and, for Sliced and Tiled types,
            // leaves the size unchanged.
            if (s != null) rectTransform.sizeDelta = s.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public override Texture mainTexture { get { return texture; } }

        public override void SetNativeSize()
        {
            // Unity scales the texture size by uvRect's width and height, so only the full default
            // rect matches here.
            if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                    selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        Graphic m_TargetGraphic;
        bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Transition transition { get; set; } = Transition.ColorTint;
        public SpriteState spriteState { get; set; }
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Animator animator { get { return GetComponent<Animator>(); } }

        /// <summary>The graphic on this object; an Image is added if it has none, as the engine's
        /// button prefabs always carry one.</summary>
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null && gameObject != null)
                {
                    m_TargetGraphic = GetComponent<Graphic>();
                    // In Unity the getter returns only the assigned graphic, which may be null;
                    // here reading it can add an Image component.
                    if (m_TargetGraphic == null) m_TargetGraphic = gameObject.AddComponent<Image>();
                }
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
                if (g != null && g.ignoreParentGroups) break;
            }
            return true;
        }

        public virtual void Select()
        {
            // Unity returns when there is no current EventSystem or one is already selecting; this
            // stub calls through without that check.
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Empty here: no color tint, sprite swap or animation transition runs on selection, unlike
        /// Unity.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // A null eventData counts as a left click here; Unity reads eventData.button directly.
            if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (value != null && IsActive()) value.RegisterToggle(this);
                if (value != null && m_IsOn && IsActive()) value.NotifyToggleOn(this);
            }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            // Unlike Unity, graphic's alpha is not faded to show the new state.
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null) m_Group.RegisterToggle(this);
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button toggles here; Unity's Toggle reacts to the left button only.
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

        public void NotifyToggleOn(Toggle toggle) { NotifyToggleOn(toggle, true); }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            // A toggle outside the group is accepted silently; Unity throws an ArgumentException
            // for it.
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }

        public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.FindAll(t => t.isOn); }

        public Toggle GetFirstActiveToggle() { return m_Toggles.Find(t => t.isOn); }

        public void SetAllTogglesOff() { SetAllTogglesOff(true); }

        public void SetAllTogglesOff(bool sendCallback)
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
            allowSwitchOff = old;
        }
    }

    public class InputField : Selectable, ISubmitHandler
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        public enum InputType { Standard = 0, AutoCorrect = 1, Password = 2 }
        public enum CharacterValidation { None = 0, Integer = 1, Decimal = 2, Alphanumeric = 3, Name = 4, EmailAddress = 5 }
        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class EndEditEvent : UnityEvent<string> { }

        protected TouchScreenKeyboard m_Keyboard;

        [SerializeField] Text m_TextComponent;
        [SerializeField] string m_Text = "";
        ContentType m_ContentType;
        SubmitEvent m_OnEndEdit = new SubmitEvent();
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        bool m_Focused;

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get; set; }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        [Obsolete] public OnChangeEvent onValueChange { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public OnValidateInput onValidateInput { get; set; }
        public int characterLimit { get; set; }
        public InputType inputType { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public LineType lineType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public char asteriskChar { get; set; } = '*';
        public bool readOnly { get; set; }
        public bool shouldHideMobileInput { get; set; }
        public bool isFocused { get { return m_Focused; } }
        public bool multiLine { get { return lineType != LineType.SingleLine; } }
        /// <summary>
        /// Always false here; Unity sets it when editing is cancelled with Escape.
        /// </summary>
        public bool wasCanceled { get { return false; } }
        public TouchScreenKeyboard touchScreenKeyboard { get { return m_Keyboard; } }
        public int caretPosition { get; set; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        public float caretBlinkRate { get; set; } = 0.85f;
        public int caretWidth { get; set; } = 1;

        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.IntegerNumber:
                    case ContentType.Pin: characterValidation = CharacterValidation.Integer; break;
                    case ContentType.DecimalNumber: characterValidation = CharacterValidation.Decimal; break;
                    case ContentType.Alphanumeric: characterValidation = CharacterValidation.Alphanumeric; break;
                    case ContentType.Name: characterValidation = CharacterValidation.Name; break;
                    case ContentType.EmailAddress: characterValidation = CharacterValidation.EmailAddress; break;
                    case ContentType.Custom: break;
                    default: characterValidation = CharacterValidation.None; break;
                }
                if (value == ContentType.Password || value == ContentType.Pin) inputType = InputType.Password;
                else if (value != ContentType.Custom) inputType = InputType.Standard;
                if (value != ContentType.Custom && value != ContentType.Standard && value != ContentType.Autocorrected) lineType = LineType.SingleLine;
                UpdateLabel();
            }
        }

        public string text { get { return m_Text; } set { SetText(value, true); } }

        public void SetTextWithoutNotify(string input) { SetText(input, false); }

        /// <summary>Filters the value like the engine (line type, character validation, limit), then
        /// fires onValueChanged if it changed.</summary>
        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (lineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            if (characterValidation != CharacterValidation.None || onValidateInput != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (char c in value)
                {
                    char r = onValidateInput != null ? onValidateInput(sb.ToString(), sb.Length, c) : Validate(sb.ToString(), sb.Length, c);
                    if (r != 0) sb.Append(r);
                }
                value = sb.ToString();
            }
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) return;
            m_Text = value;
            caretPosition = Math.Min(caretPosition, m_Text.Length);
            UpdateLabel();
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        protected char Validate(string text, int pos, char ch)
        {
            switch (characterValidation)
            {
                case CharacterValidation.Integer:
                    if (ch >= '0' && ch <= '9') return ch;
                    return ch == '-' && pos == 0 && !text.Contains("-") ? ch : (char)0;
                case CharacterValidation.Decimal:
                    if (ch >= '0' && ch <= '9') return ch;
                    if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
                    return (ch == '.' || ch == ',') && !text.Contains(".") && !text.Contains(",") ? ch : (char)0;
                case CharacterValidation.Alphanumeric:
                    return (ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') ? ch : (char)0;
                // Name and EmailAddress land here and pass every character; Unity filters both and
                // capitalizes names.
                default:
                    return ch;
            }
        }

        /// <summary>Shows the text (masked for passwords) in textComponent; the placeholder shows when empty.</summary>
        public void ForceLabelUpdate() { UpdateLabel(); }

        void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
            }
            if (placeholder != null) placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        public void MoveTextEnd(bool shift)
        {
            caretPosition = m_Text.Length;
            selectionFocusPosition = m_Text.Length;
            if (!shift) selectionAnchorPosition = m_Text.Length;
        }

        public void MoveTextStart(bool shift)
        {
            caretPosition = 0;
            selectionFocusPosition = 0;
            if (!shift) selectionAnchorPosition = 0;
        }

        public void ActivateInputField()
        {
            if (readOnly || !IsActive() || !IsInteractable()) return;
            // Focus is set at once here; Unity defers activation to the next LateUpdate and also
            // returns when textComponent or its font is missing.
            m_Focused = true;
            m_Keyboard = TouchScreenKeyboard.Open(m_Text, keyboardType, inputType == InputType.AutoCorrect, multiLine, inputType == InputType.Password);
        }

        /// <summary>Ends editing: the keyboard closes and onEndEdit fires if the field was being edited.</summary>
        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            if (m_Keyboard != null) m_Keyboard.active = false;
            m_Keyboard = null;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
        public virtual void OnSubmit(BaseEventData eventData) { ActivateInputField(); }

        protected override void OnDisable()
        {
            m_Focused = false;
            m_Keyboard = null;
            base.OnDisable();
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] Text m_CaptionText;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        int m_Value;
        DropdownEvent m_OnValueChanged = new DropdownEvent();
        bool m_Shown;

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get; set; }
        public Text itemText { get; set; }
        public Image itemImage { get; set; }
        public RectTransform template { get; set; }
        public float alphaFadeSpeed { get; set; } = 0.15f;
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool IsExpanded { get { return m_Shown; } }

        public int value { get { return m_Value; } set { Set(value, true); } }

        public void SetValueWithoutNotify(int input) { Set(input, false); }

        void Set(int v, bool sendCallback)
        {
            if (v == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(v, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            OptionData data = m_Options.Count > 0 && m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : null;
            if (m_CaptionText != null) m_CaptionText.text = data != null && data.text != null ? data.text : "";
            if (captionImage != null)
            {
                captionImage.sprite = data != null ? data.image : null;
                captionImage.enabled = captionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options) m_Options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (Sprite s in options) m_Options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        /// <summary>
        /// Only a flag; Unity builds the list from template and adds a blocker, and Hide removes
        /// them.
        /// </summary>
        public void Show() { m_Shown = true; }
        public void Hide() { m_Shown = false; }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
        public virtual void OnSubmit(BaseEventData eventData) { Show(); }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        float m_MinValue;
        float m_MaxValue = 1f;
        SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public bool wholeNumbers { get; set; }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
        public float value { get { return m_Value; } set { Set(value, true); } }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        public void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (wholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            // fillRect and handleRect are not moved here; Unity updates their anchors on each
            // change.
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float m_Value;
        ScrollEvent m_OnValueChanged = new ScrollEvent();

        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public float size { get; set; } = 0.2f;
        public int numberOfSteps { get; set; }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float value
        {
            // numberOfSteps is ignored; Unity's getter rounds to the steps when there are more
            // than one, e.g. 0.3 with 3 steps reads as 0.5.
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public void SetValueWithoutNotify(float input) { m_Value = Mathf.Clamp01(input); }
    }

    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        public enum ScrollbarVisibility { Permanent = 0, AutoHide = 1, AutoHideAndExpandViewport = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                if (m_NormalizedPosition == value) return;
                // Only stored; Unity derives the position from content and viewport bounds, moves
                // content, and raises onValueChanged from LateUpdate.
                m_NormalizedPosition = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        public void StopMovement() { velocity = Vector2.zero; }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        /// <summary>
        /// Empty here; in Unity dragging and scrolling move content.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { }
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class RectMask2D : UIBehaviour
    {
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        public virtual bool ignoreLayout { get; set; }
        public virtual float minWidth { get; set; } = -1f;
        public virtual float minHeight { get; set; } = -1f;
        public virtual float preferredWidth { get; set; } = -1f;
        public virtual float preferredHeight { get; set; } = -1f;
        public virtual float flexibleWidth { get; set; } = -1f;
        public virtual float flexibleHeight { get; set; } = -1f;
        public virtual int layoutPriority { get; set; } = 1;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    /// <summary>Layout groups keep their settings; no layout pass runs here.</summary>
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public virtual float minWidth { get { return padding.horizontal; } }
        public virtual float preferredWidth { get { return ((RectTransform)transform).rect.width; } }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float minHeight { get { return padding.vertical; } }
        public virtual float preferredHeight { get { return ((RectTransform)transform).rect.height; } }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual int layoutPriority { get { return 0; } }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        public bool childScaleWidth { get; set; }
        public bool childScaleHeight { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public static class LayoutUtility
    {
        /// <summary>A LayoutElement's preferred height when set, else the rect's height.</summary>
        public static float GetPreferredHeight(RectTransform rect)
        {
            return Preferred(rect, e => e.preferredHeight, rect.rect.height);
        }

        public static float GetPreferredWidth(RectTransform rect)
        {
            return Preferred(rect, e => e.preferredWidth, rect.rect.width);
        }

        public static float GetMinHeight(RectTransform rect)
        {
            return ElementValue(rect, e => e.minHeight);
        }

        public static float GetMinWidth(RectTransform rect)
        {
            return ElementValue(rect, e => e.minWidth);
        }

        public static float GetFlexibleHeight(RectTransform rect)
        {
            return ElementValue(rect, e => e.flexibleHeight);
        }

        public static float GetFlexibleWidth(RectTransform rect)
        {
            return ElementValue(rect, e => e.flexibleWidth);
        }

        static float Preferred(RectTransform rect, Func<LayoutElement, float> value, float size)
        {
            LayoutElement e = rect.GetComponent<LayoutElement>();
            if (e != null && e.isActiveAndEnabled && !e.ignoreLayout && value(e) >= 0f) return value(e);
            // Unity takes the highest-priority value among all ILayoutElement components, at least
            // the min size, and gives 0 rather than the rect's size when none sets it.
            return size;
        }

        /// <summary>The rect's LayoutElement's value when it sets one (not negative), else 0.</summary>
        static float ElementValue(RectTransform rect, Func<LayoutElement, float> value)
        {
            LayoutElement e = rect.GetComponent<LayoutElement>();
            // Unlike Preferred, this ignores isActiveAndEnabled and ignoreLayout.
            return e != null && value(e) >= 0f ? value(e) : 0f;
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        }
    }

    /// <summary>No layout pass runs in the stand-in: rebuild requests have nothing to do.</summary>
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;
    }

    public class Outline : Shadow { }
}
