using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cycles a RawImage through frames by elapsed time.
/// </summary>
public class GifScript : MonoBehaviour
{

    public Texture[] frames; // Это Ваша маcсив фреймов из гифки 
    public RawImage raw; // Это объект для вывода результата. Проще всего было создать UI->Image и перетянуть на поле объекта

    void Start()
    {
        
    }

    void Update()
    {
        // With 10 fps and 25 frames, at 3.7 s the index is 37 % 25 = 12.
        int index = (int)(Time.time * framesPerSecond) % frames.Length;
        // Получаем текущий индекс Texture2D в зависимости от времени   и количества кадров в секунду

        raw.texture = frames[index];
        // Выводим текущий кадр
    }

    private int framesPerSecond = 10;
}
