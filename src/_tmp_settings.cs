namespace alrato { public enum SettingsType { Core = 0, System, Control, Video, Audio } }
