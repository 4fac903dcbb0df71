/*
 * Sets up the game scene and runs a small state machine of game phases. Awake registers this
 * controller and the dragon in ServiceLocator, where Get can then return them. Start initializes
 * the dragon, listens for its death, and moves through BootState into PlayingState, and Update
 * ticks the current state. The dragon's death leads to GameOverState and EnterEnding leads to
 * EndingState; whichever happens first wins, and the other is then ignored.
 */
using System;

using BrateRex.Combat;
using BrateRex.Core.Bootstrap;
using BrateRex.Core.StateMachine;
using BrateRex.Game.States;
using BrateRex.Units.Dragon;

using UnityEngine;

namespace BrateRex.Game
{
    /// <summary>
    /// Старт игровой сцены: регистрирует сервисы, запускает дракона и ведёт состояния игры.
    /// </summary>
    public class GameController : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Дракон игровой сцены.")]
        private PlayerDragon _dragon;

        private IState _currentState;
        private Health _dragonHealth;

        /// <summary>Дракон погиб, игра окончена.</summary>
        public bool IsGameOver { get; private set; }
        /// <summary>Идёт концовка.</summary>
        public bool IsEnding { get; private set; }

        /// <summary>Игра окончена смертью дракона.</summary>
        public event Action GameOver;
        /// <summary>Началась концовка.</summary>
        public event Action EndingStarted;

        private void Awake()
        {
            ServiceLocator.Register(this);
            if (_dragon != null)
            {
                ServiceLocator.Register(_dragon);
            }
        }

        private void Start()
        {
            if (_dragon != null)
            {
                _dragon.Initialize();
                _dragonHealth = _dragon.Health;
                if (_dragonHealth != null)
                {
                    _dragonHealth.Died += HandleDragonDied;
                }
            }

            // BootState is entered and exited again in the same frame, so only its Enter and Exit
            // work runs before PlayingState takes over.
            ChangeState(new BootState());
            ChangeState(new PlayingState());
        }

        private void Update()
        {
            _currentState?.Tick();
        }

        private void OnDestroy()
        {
            if (_dragonHealth != null)
            {
                _dragonHealth.Died -= HandleDragonDied;
            }

            // Unregister removes an entry only if it still points at these objects, so a
            // registration made by a newer scene's controller stays in place.
            ServiceLocator.Unregister(this);
            if (_dragon != null)
            {
                ServiceLocator.Unregister(_dragon);
            }
        }

        /// <summary>Запускает концовку, если игра ещё не окончена и концовка не идёт.</summary>
        public void EnterEnding()
        {
            if (IsGameOver || IsEnding)
            {
                return;
            }

            IsEnding = true;
            ChangeState(new EndingState());
            EndingStarted?.Invoke();
        }

        private void HandleDragonDied()
        {
            if (IsGameOver || IsEnding)
            {
                return;
            }

            IsGameOver = true;
            // The state changes before GameOver fires, so handlers already see IsGameOver as true
            // and the new state entered.
            ChangeState(new GameOverState(this));
            GameOver?.Invoke();
        }

        private void ChangeState(IState next)
        {
            _currentState?.Exit();
            _currentState = next;
            _currentState?.Enter();
        }
    }
}
