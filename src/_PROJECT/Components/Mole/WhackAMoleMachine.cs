/*
 * Runs a server-driven whack-a-mole round and mirrors its score and countdown to all clients. Any
 * client can start a round through the server RPC. The server then runs two independent
 * coroutines: one counts down and ends the round, the other raises random moles until their summed
 * delays reach gameLength. Score changes in this class happen only on the server and are pushed to
 * observers.
 */
using System.Collections;
using System.Collections.Generic;
using FishNet.Connection;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _PROJECT.Components.Mole
{
    public class WhackAMoleMachine : NetworkBehaviour
    {
        #region SERIALIZE FIELDS

        public float moleDistance = 0.5f;
        public float moleAppearTime = 1.5f;
        public float moleDisappearTime = 0.5f;
        public int score;
        public TMP_Text scoreText;
        public TMP_Text timerText;
        public float gameLength = 60f;
        public List<Mole> moles;
        
        #endregion
        
        #region PRINCIPAL SECTION
        
        private bool _gameStarted = false;

        public void SendStartGameRPC()
        {
            StartGameRPC();
        }

        [ServerRpc(RequireOwnership = false)]
        private void StartGameRPC()
        {
            if (!IsServer) return;

            // Guards against a second start while a round runs.
            if (_gameStarted) return;
            // Only GameOver clears this flag, so a new round can start once the countdown
            // finishes.
            _gameStarted = true;

            score = 0;
            SetScoreRPC(score);
            SetTimerRPC(gameLength);
            
            StartCoroutine(RunTimer());
            StartCoroutine(RiseMoles());
        }
        
        private IEnumerator RiseMoles()
        {
            float minDelay = 0.5f;
            float maxDelay = 2f;
            float timer = 0f;

            // Elapsed time here is the sum of the random 0.5 to 2 s delays, not the countdown.
            // With gameLength 60, about 48 moles rise on average, and the same mole can be picked
            // twice in a row.
            while (timer < gameLength)
            {
                int moleIndex = Random.Range(0, moles.Count);
                moles[moleIndex].Rise(moleDistance, moleAppearTime, moleDisappearTime, this);
                
                float delay = Random.Range(minDelay, maxDelay);
                yield return new WaitForSeconds(delay);
                
                timer += delay;
            }
        }

        private IEnumerator RunTimer()
        {
            for (var timer = gameLength; timer >= 0; timer -= Time.deltaTime)
            {
                // Sends one observers RPC per frame with whole seconds, so 59.7 shows as "Time:
                // 59".
                SetTimerRPC(Mathf.FloorToInt(timer));
                yield return null;
            }

            GameOver();
        }

        public void MoleHit()
        {
            // Counts only on the server, where the round runs.
            if (!IsServer) return;
            
            score++;
            SetScoreRPC(score);
        }
        
        [ObserversRpc]
        public void SetScoreRPC(int score)
        {
            scoreText.text = "Score: " + score;
        }
        
        [ObserversRpc]
        public void SetTimerRPC(float time)
        {
            timerText.text = "Time: " + time;
        }
        
        public void GameOver()
        {
            _gameStarted = false;
            SetTimerRPC(0);
        }
        
        #endregion
    }
}
