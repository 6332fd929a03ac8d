// Plays Unity's part: loads the room, then runs each command typed on standard input.
Room.Load();
string line;
while ((line = System.Console.ReadLine()) != null)
{
    Room.Command(line);
}
