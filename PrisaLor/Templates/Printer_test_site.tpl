[({ALIGN_CENTER})][DOUBLELINE]
[({ALIGN_CENTER})]Testseite / Test page
[({ALIGN_CENTER})][LINE]
[({ALIGN_LEFT})]Wenn Sie diese Zeilen lesen können,
[({ALIGN_LEFT})]ist der Drucker richtig eingerichtet.
[({ALIGN_LEFT})]If you can read these lines,
[({ALIGN_LEFT})]the printer is set up properly.
[({ALIGN_CENTER})][DOUBLELINE]
