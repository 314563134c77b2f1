using UnityEngine;

//библиотека растрового шрифта
//просто добавить компонент куда нужно, заполнить массив картинок,
//задать строку цифр, порядок слоя и все. Если цифра 10, то будет отображаться
//плюс, если 11 то минус.
//Настройка выравнивания для вертикальной и горизонтальной ориентации в редакторе
//Можно определить сколько места занимает текст в пикселях, на случай если нужно низять фон
//Цвет можно менять изменяя цвет компонентов у всех дочерних элементов.
//Если нужно изменить отдельные символы, то можно найти нужный объект у родителя
//в массиве charObjects и,например, сменить цвет.

//как работает библиотека: cоздает дочерние объекты с нужной картинкой, настраивает их
//расположение, размер, цвет, слой, колибрует позиции относительно родителя, чтобы всегда
//сохранялось выравнивание по баундам.

//основные известные баги: склеивание по баундам происходит без учета альфа-прозрачности,
//шрифт должен растягиваться при растягивании родительского объекта.


public class BitmapText : MonoBehaviour {
    /// <summary>
    /// Digit sprites are placed by their bounds, so transparent edges of a sprite count toward its
    /// width.
    /// </summary>
    [Header("Options")]

    private string numberText = string.Empty;

    public string defaultNumberText = string.Empty;

    public float spacing = 0f;

    public float spaceSpacing = 0.1f;

    public string sortingLayer = "UI";

    public int orderInLayer = 0;

    public XAlignment xAlignLandscape = XAlignment.Left;

    public XAlignment xAlignPortrait = XAlignment.Left;

    [Header("Numbers")]
    public Sprite[] numbers;

    [HideInInspector]
    public GameObject[] charObjects; //после преобразования сюда сохранится ссылка на созданные объекты. По умолчанию = 0

    /// <summary>
    /// Every assignment destroys and rebuilds all digit objects, even when the value has not
    /// changed.
    /// </summary>
    public string NumberText
    {
        get { return numberText; }
        set
        {
            numberText = value;
            UpdateText();
        }
    }


    private void Awake() {
        // Assigning through the property builds the digits at startup; an empty default creates no
        // children.
        NumberText = defaultNumberText;
    }

    /// <summary>
    /// Only alpha changes, to 0.3, so any tint set on the digits survives. SetEnabledView restores
    /// alpha to 1.
    /// </summary>
    public void SetDisabledView(){
        for (int i = 0; i < charObjects.Length; i++) {
            if (charObjects[i] == null) continue;
            SpriteRenderer spr = charObjects[i].GetComponent<SpriteRenderer> ();

            spr.color = new Color (spr.color.r, spr.color.g, spr.color.b, 0.3f);
        }
    }

    public void SetEnabledView(){
        for (int i = 0; i < charObjects.Length; i++) {
            if (charObjects[i] == null) continue;
            SpriteRenderer spr = charObjects[i].GetComponent<SpriteRenderer> ();

            spr.color = new Color (spr.color.r, spr.color.g, spr.color.b, 1f);
        }
    }

    //метод для обновления шрифта
    private void UpdateText() {
        ClearText();
        CreateText();
    }

    //переменная, в которую сохраняется размер всего баунда
    //нужно, чтобы рассчитывать выравнивания и расположения при каждом изменении
    private float _allWidth;

    //стартовые позиции дочерних элементов для каждой буквы сохраняются в массив
    private Vector3[] _charPositions;

    //создание объекта шрифта
    private void CreateText() {
        //создываем объекты символов

        //временно стираем сколько места занимает весь шрифт
        _allWidth = 0;

        //размер массива позиций объектов соответсвует количеству букв в строке
        _charPositions = new Vector3[NumberText.Length];

        // Spaces leave a null slot here, so every loop over charObjects must skip nulls.
        charObjects = new GameObject[NumberText.Length];

        //в цикле создаем для каждого символа в строке объект
        for (int i = 0; i < NumberText.Length; i++) {
            bool isSpace = false; //проверка, если символ пробел

            GameObject charObj = null; //сохраняем созданный объект

            // "*" maps to sprite index 10 and "#" to 11, so numbers needs at least 12 entries. Any
            // other non-digit character makes int.Parse throw.
            if (NumberText[i].ToString() == "*") charObj = CreateOneCharFromNumber(10);
            else if (NumberText[i].ToString() == "#") charObj = CreateOneCharFromNumber(11);
            else if (NumberText[i].ToString() == " ") isSpace = true;
            else charObj = CreateOneCharFromNumber(int.Parse(NumberText[i].ToString()));

            //если созданный объект - не пробел
            if (!isSpace && charObj != null) {
                //объекту задается родитель
                charObj.transform.parent = transform;

                //получать ширину надо до выравнивания, потому что потом баунды рассчитываются иначе
                float charWidth = charObj.GetComponent<SpriteRenderer>().bounds.size.x;

                //задает координаты таким образом чтобы весь баунд сохранялся по выделению X
                charObj.transform.localPosition = new Vector3(_allWidth + charWidth / 2, 0, 0);

                //к ранее созданному баунду добавляем ширину мобавленного объекта
                _allWidth += charWidth;

                //каждый следующий объект - добавляет расстояние между буквами
                _allWidth += spacing;

                // Index i matches the character index, which keeps charObjects and _charPositions
                // aligned for JustifyText.
                charObjects[i] = charObj;

                // These left-aligned positions are the base that JustifyText shifts on every call,
                // so alignment never accumulates.
                _charPositions[i] = charObj.transform.localPosition; //сохраняем позицию   
            }
            else {
                // A space adds spaceSpacing but not spacing. Example: with spacing 0.1, "1 2" with
                // digits 0.5 wide gives 0.5+0.1+0.1+0.5+0.1-0.1 = 1.2.
                _allWidth += spaceSpacing;
            }
        }
        //так как после последнего объекта хорошо бы не добавлять еще интервал,
        //в конце цикла убираем один интервал
        _allWidth -= spacing;

        // An empty string leaves -spacing after the trailing subtraction, so the width is clamped
        // to zero.
        if (_allWidth < 0) _allWidth = 0;
        //помечаем выравниванием весь текст
        JustifyText();
    }

    //стират созданные шрифты
    private void ClearText() {
        // Null only before the first build; later the old array is destroyed wholesale and then
        // replaced.
        if (charObjects == null) {
            return;
        }

        foreach (GameObject child in charObjects) {
            // Destroy is deferred to the end of the frame, so old and new digits coexist briefly;
            // null slots from spaces are passed through.
            Destroy(child);
        }
    }

    //создает объект с нужной картинкой в зависимости от цифры
    private GameObject CreateOneCharFromNumber(int num) {
        // The object is created with no parent, and CreateText parents it afterwards.
        GameObject char_ = new GameObject("Char"); //создаем объект

        //добавляем Renderer
        SpriteRenderer renderer = char_.AddComponent < SpriteRenderer>();
        
        //задаем нужный слой для объекта
        if (numbers[num] != null) {
            // A null slot still yields an empty object, so the character takes zero width and
            // keeps the default sorting.
            renderer.sprite = numbers[num];
            renderer.sortingLayerName = sortingLayer;
            renderer.sortingOrder = orderInLayer;
        }

        return char_; //возвращаем объект
    }

    //выравнивает волдж по выбранным критериям
    private void JustifyText() {
        //сначала определяем выбранное выравнивания

        //берется текущая ориентация камеры
        if (_mainCamera == null) _mainCamera = Camera.main;

        XAlignment xAlign;
        
        // Orientation is read only when the text is rebuilt, so a rotation alone does not re-align
        // existing digits.
        if (_mainCamera.aspect > 1) xAlign = xAlignLandscape;
        else xAlign = xAlignPortrait;

        //циклом все объекты выравниваем по выбранному критерию
        for (int i = 0; i < charObjects.Length; i++) {
            //пробелы не выравниваем
            if (charObjects[i] == null) continue;

            //если выравнивание влево, задаем позицию лево для объекта
            if (xAlign == XAlignment.Left) charObjects[i].transform.localPosition = _charPositions[i];
            else if (xAlign == XAlignment.Right) {
                //если выравнивания вправо, отсчет сдвигаем на всю длину
                charObjects[i].transform.localPosition = new Vector3(_charPositions[i].x - _allWidth, _charPositions[i].y, _charPositions[i].z);
            }
            else if (xAlign == XAlignment.Center) {
                //для центра - отнимаем половину длины
                charObjects[i].transform.localPosition = new Vector3(_charPositions[i].x - _allWidth / 2, _charPositions[i].y, _charPositions[i].z);
            }
        }
    }

    #region [myVars]
    private Camera _mainCamera;
    #endregion

    #region [enums]

    public enum XAlignment {
        Left,
        Center,
        Right
    };
    #endregion

}
