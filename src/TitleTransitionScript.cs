/*
 * Slides a title panel vertically with a smoothstep curve over half a second. ActiveTransition
 * starts the timer, and Update eases the panel between its resting position and one panel height
 * below it, hiding the panel when a hide finishes.
 */
using UnityEngine;

public class TitleTransitionScript : MonoBehaviour
{
    // タイトルパネル
    [SerializeField] GameObject titlePanel;
    RectTransform titleTransform;

    float t;
    float tSpeed;
    float moveY;

    bool isAppear;  // trueのとき表示、falseのとき非表示へ移動

    void Awake()
    {
        titleTransform = titlePanel.GetComponent<RectTransform>();
        moveY = titleTransform.sizeDelta.y * -1.0f;

        tSpeed = 0.5f;
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(t > 0)
        {
            t -= Time.deltaTime;
            // Clamping stops t at exactly 0, so the last frame lands on the end position and the t
            // == 0 check fires. tSpeed must stay at most 1, or the clamp would cut off the start.
            t = Mathf.Clamp01(t);

            float beforeVal;
            float u = t / tSpeed;
            if(isAppear)
            {
                beforeVal = Mathf.Lerp(0, moveY, 3 * Mathf.Pow(u, 2) - 2 * Mathf.Pow(u, 3));
            }else{
                beforeVal = Mathf.Lerp(0, moveY, 1 - (3 * Mathf.Pow(u, 2) - 2 * Mathf.Pow(u, 3)));
            }

            var tmp = titleTransform.localPosition;
            tmp.y = beforeVal;
            titleTransform.localPosition = tmp;

            if(!isAppear)
            {
                if(t == 0)
                {
                    titlePanel.SetActive(false);
                }
            }
        }
    }

    // 強制表示
    public void ActiveNoTransition(bool val)
    {
        titlePanel.SetActive(val);
    }

    // トランジション
    public void ActiveTransition(bool val)
    {
        isAppear = val;
        t = tSpeed;

        if(isAppear)
        {
            titlePanel.SetActive(true);
        }
    }
}
