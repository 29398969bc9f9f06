/*
 * Runs the startup sequence, shows its progress, then opens the menu or the tutorial. Start
 * performs two synchronous steps and starts three data loads, and every step reports through
 * InitStepEnd, which opens the next scene once all five have reported.
 */
using Data;
using DG.Tweening;
using Framework;
using Game;
using PlayerInfo;
using UnityEngine;
using System.Collections;
using Default.Utils;
using UnityEngine.SceneManagement;
using Dordevel;

namespace Default
{
   public class LoadSceneManager : MonoBehaviour
   {
      [SerializeField] private SlicedProgressBar progressBar;

      /// <summary>
      /// Two synchronous steps plus WeaponList, UnitsInfo and CaseList; the hangar loads when the
      /// fifth report arrives.
      /// </summary>
      private const int initsCountMax = 5;
      private int initsCount = 0;

      private IEnumerator Start()
      {
         progressBar.fillAmount = 0;
         // Each yield lets a frame render, so the bar visibly advances between steps.
         yield return null;

         SavePrefs.Init();
         InitStepEnd();

         yield return null;

         SynchronizedTime.Init();
         InitStepEnd();

         yield return null;

         WeaponList.LoadFromGD(InitStepEnd);
         UnitsInfo.LoadFromGD(InitStepEnd);
         CaseList.LoadFromGD(InitStepEnd);
      }

      private void InitStepEnd()
      {
         initsCount++;
         // Example: after 3 of 5 steps the bar shows 0.6.
         progressBar.fillAmount = (float) initsCount / initsCountMax;

         if (initsCount >= initsCountMax)
         {
            LoadHangar();
         }
      }

      private void LoadHangar()
      {
         // Runs only after all five steps have reported.
         PlayerInfoInitializer.Init();
         DOTween.KillAll();
         if (TutorialIntroController.IsComplete)
         {
            SceneManager.LoadScene("Menu_scene");
         }
         else
         {
            TutorialIntroController.Show();
         }
      }
   }
}
