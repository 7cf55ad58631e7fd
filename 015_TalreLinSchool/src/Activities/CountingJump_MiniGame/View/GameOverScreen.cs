/*
 * Fills a game-over panel with a title, subtitle, colour, optional score and flag, and binds its
 * single button to the given action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CountingJump_MiniGame.View
{
    public class GameOverScreen : MonoBehaviour
    {
        [SerializeField] private Text title;
        [SerializeField] private Text subtitle;
        [SerializeField] private Button button;
        [SerializeField] private Image coloredImage;
        [SerializeField] private Transform nobodyColoredImage;
        [SerializeField] private Transform flag;
        [SerializeField] private Text score;

        public void Display(string title, string subtitle, Color color, Action action, int score = -1, bool flag = true)
        {
            // Pure black chooses the uncoloured image in place of the tinted one. Any other colour
            // shows the tinted image with that colour applied.
            nobodyColoredImage.gameObject.SetActive(color == Color.black);
            coloredImage.gameObject.SetActive(color != Color.black);
            gameObject.SetActive(true);
            this.title.text = title;
            this.subtitle.text = subtitle;
            coloredImage.color = color;
            // Earlier listeners are cleared so that repeated Display calls leave exactly one
            // action on the button.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { action(); });
            this.flag.gameObject.SetActive(flag);
            // The score text stays visible when no score is passed (-1) as long as flag is true;
            // in that case its text keeps its previous value.
            this.score.gameObject.SetActive(score != -1 || flag);
            if(score != -1) this.score.text = score.ToString();
        }
    }
}
